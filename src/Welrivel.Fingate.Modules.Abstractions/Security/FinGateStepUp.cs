/*
 * Provides a marker attribute plus the error code and data keys for a step-up requirement.
 * Challenge builds a Bearer error header value that asks for a stronger or more recent sign-in.
 */
using System.Globalization;
using System.Text;

namespace Welrivel.Fingate.Core.Authorization;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public sealed class RequiresStepUpAttribute : Attribute;

public static class FinGateStepUp
{
    public const string ErrorCode = "FinGate:StepUpRequired";
    public const string RequiredLevelData = "requiredLevel";
    public const string MaxAgeData = "maxAgeSeconds";

    /// <summary>
    /// For example, Challenge("mfa", 300) ends with acr_values="mfa", max_age=300. The invariant
    /// culture keeps the number as plain digits.
    /// </summary>
    public static string Challenge(string requiredLevel, long maxAgeSeconds) => new StringBuilder()
        .Append("Bearer error=\"insufficient_user_authentication\", ")
        .Append("error_description=\"A more recent or stronger authentication is required\", ")
        .Append("acr_values=\"").Append(requiredLevel).Append("\", ")
        .Append("max_age=").Append(maxAgeSeconds.ToString(CultureInfo.InvariantCulture))
        .ToString();
}
