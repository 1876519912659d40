/*
 * Reads who made a request from two claims on a principal. Find yields a user only when both the
 * source and id claims exist with non-empty values. Require turns a null from Find into a
 * BusinessException carrying RequiredErrorCode, logged at warning level.
 */
using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Volo.Abp;

namespace Welrivel.Fingate.Modules;

/// Who performed the request, as the caller has claimed it - not proof of who they are.
public sealed record FinGateEndUser(string Source, string UserId)
{
    public const string IdHeader = "X-End-User-Id";

    public const string SourceHeader = "X-End-User-Source";

    public const int UserIdLength = 128;

    public const string SourceClaim = "fingate.end_user_source";

    public const string UserIdClaim = "fingate.end_user_id";

    public const string RequiredErrorCode = "FinGate:EndUserRequired";

    public static FinGateEndUser? Find(ClaimsPrincipal? principal)
    {
        var source = principal?.FindFirst(SourceClaim)?.Value;
        var userId = principal?.FindFirst(UserIdClaim)?.Value;
        // A principal that has only one of the two claims, or an empty value in either, counts as
        // having no end user.
        return source is { Length: > 0 } && userId is { Length: > 0 } ? new(source, userId) : null;
    }

    public static FinGateEndUser Require(ClaimsPrincipal? principal) =>
        Find(principal) ?? throw new BusinessException(RequiredErrorCode, logLevel: LogLevel.Warning);
}
