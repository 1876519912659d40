// Stands in for the ABP Framework (Volo.Abp.*), which the package registry here does not serve.
using Microsoft.Extensions.Logging;

namespace Volo.Abp
{
    /// An error the caller can act on, named by its code.
    public class BusinessException(string? code = null, LogLevel logLevel = LogLevel.Warning) : Exception(code)
    {
        public string? Code { get; } = code;

        public LogLevel LogLevel { get; } = logLevel;
    }
}

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationException : Exception;
}
