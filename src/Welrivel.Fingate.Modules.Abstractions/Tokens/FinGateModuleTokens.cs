/*
 * Fixes the values that both the token minter and the receiving modules must agree on: issuer,
 * signing algorithm, key-set path, claim names, audience rule and lifetime. The subject-type
 * values live in a nested class.
 */
namespace Welrivel.Fingate.Modules.Tokens;

/// <summary>Versioned contract for Core-minted internal bearer tokens.</summary>
public static class FinGateModuleTokens
{
    public const string Issuer = "fingate-core";
    /// <summary>
    /// ES256 means ECDSA over the P-256 curve with SHA-256, as named by the JWS algorithm registry.
    /// </summary>
    public const string Algorithm = "ES256";
    public const string JwksPath = "/internal/module-tokens/jwks";
    public const string TenantClaim = "tid";
    public const string PermissionsClaim = "perms";
    public const string SubjectTypeClaim = "sub_type";
    public const string RegistryRevisionClaim = "registry_revision";
    public const string StepUpLevelClaim = "step_up_acr";
    public const string StepUpMaxAgeClaim = "step_up_max_age";
    public const string StepUpUntilClaim = "step_up_until";
    public const string EndUserSourceClaim = "end_user_source";
    public const string EndUserIdClaim = "end_user_id";
    public const string AdmissionClaim = "admission";
    public const string ActorClaim = "act";
    /// <summary>
    /// The audience is the module name lowercased with the invariant culture, so a module named
    /// "Billing" gets the audience "billing".
    /// </summary>
    public static string Audience(FinGateModuleDescriptor module) => module.Name.ToLowerInvariant();
    /// <summary>
    /// This is static readonly rather than const, so the two-minute value is read at run time and
    /// is not embedded into the code that references it.
    /// </summary>
    public static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(2);

    public static class SubjectTypes
    {
        public const string Admin = "admin";
        public const string Integration = "integration";
        public const string System = "system";
        public const string Session = "session";
    }
}
