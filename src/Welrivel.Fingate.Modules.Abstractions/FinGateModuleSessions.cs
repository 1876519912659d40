/*
 * Parses SDK session routes and moves session data into and out of claims. TryRoute splits a
 * /api/sdk/v1/{module}/sessions/{id} path into its module and id. AddClaims writes a session's
 * fields as prefixed claims, and Find rebuilds a session from a principal, returning null unless
 * every claim parses and IsValid holds. Require turns that null into an authorization exception.
 * The Identifier and ScopeName patterns are used by both route parsing and validation.
 */
using System.Globalization;
using System.Security.Claims;
using System.Text.RegularExpressions;
using Volo.Abp.Authorization;
using Volo.Abp.Security.Claims;

namespace Welrivel.Fingate.Modules;
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public sealed class ModuleSessionApiAttribute(string requiredScope) : Attribute { public string RequiredScope { get; } = requiredScope; }
public static partial class FinGateModuleSessions
{
    public const string Prefix = "/api/sdk";
    /// <summary>
    /// ContextClaim ends with a dot, so the claim names become, for example,
    /// "fingate.session.module".
    /// </summary>
    public const string TokenType = "fingate-session+jwt", SubjectType = "session", ContextClaim = "fingate.session.";
    /// <summary>
    /// Accepts 1 to 128 ASCII letters, digits, underscores or hyphens. The whole string must match
    /// because the pattern is anchored.
    /// </summary>
    [GeneratedRegex("^[A-Za-z0-9_-]{1,128}$", RegexOptions.CultureInvariant)] public static partial Regex Identifier();
    /// <summary>
    /// A scope name starts with a lowercase letter, followed by up to 63 lowercase letters, digits,
    /// colons or hyphens, so it is at most 64 characters long.
    /// </summary>
    [GeneratedRegex("^[a-z][a-z0-9:-]{0,63}$", RegexOptions.CultureInvariant)] public static partial Regex ScopeName();
    /// <summary>
    /// The path must equal the prefix or continue with a slash, ignoring case, so "/API/SDK/v1"
    /// passes, "/api/sdkx" fails and null returns false.
    /// </summary>
    public static bool IsPath(string path) => path is not null && (path.Equals(Prefix, StringComparison.OrdinalIgnoreCase) || path.StartsWith(Prefix + "/", StringComparison.OrdinalIgnoreCase));
    public static bool TryRoute(string path, out string module, out string sessionId)
    {
        // Both outputs are set before any early return, so a false result always leaves them
        // empty.
        module = sessionId = "";
        if (!IsPath(path)) return false;
        var segments = path.Split('/');
        // "/api/sdk/v1/m/sessions/s" splits into "", "api", "sdk", "v1", "m", "sessions", "s",
        // which gives 7 segments with the module at index 4 and the id at index 6. Any segments
        // after the id are accepted.
        if (segments.Length < 7 || !segments[3].Equals("v1", StringComparison.OrdinalIgnoreCase) || !segments[5].Equals("sessions", StringComparison.OrdinalIgnoreCase) || !Identifier().IsMatch(segments[6])) return false;
        module = segments[4];
        sessionId = segments[6];
        return true;
    }
}
public sealed record FinGateModuleSession(string Module, string Id, Guid TenantId, long Version, string Scope, string TokenId, long ExpiresAt)
{
    /// <summary>
    /// Scope is split on single spaces and compared ordinally, so for Scope "read write", "write"
    /// matches but "Write" does not. The required name must also be a valid scope name.
    /// </summary>
    public bool HasScope(string required) => FinGateModuleSessions.ScopeName().IsMatch(required) && Scope.Split(' ').Contains(required, StringComparer.Ordinal);
    /// <summary>
    /// A scope string of 1 to 1024 characters holds at most 16 distinct names. A double space
    /// produces an empty entry, and that entry fails ScopeName.
    /// </summary>
    public bool IsValid => !string.IsNullOrWhiteSpace(Module) && FinGateModuleSessions.Identifier().IsMatch(Id) && TenantId != Guid.Empty && Version >= 0 && Scope is { Length: > 0 and <= 1024 } && Scope.Split(' ') is { Length: <= 16 } scopes && scopes.All(x => FinGateModuleSessions.ScopeName().IsMatch(x)) && scopes.Distinct(StringComparer.Ordinal).Count() == scopes.Length && FinGateModuleSessions.Identifier().IsMatch(TokenId) && ExpiresAt > 0;
    /// <summary>
    /// The tenant is not written here, yet Find reads it from AbpClaimTypes.TenantId, so a round
    /// trip needs that claim added separately. Numbers use the invariant culture so that Find's
    /// digits-only parse accepts them.
    /// </summary>
    public void AddClaims(ClaimsIdentity identity)
    {
        const string prefix = FinGateModuleSessions.ContextClaim;
        identity.AddClaim(new(prefix + "module", Module));
        identity.AddClaim(new(prefix + "id", Id));
        identity.AddClaim(new(prefix + "version", Version.ToString(CultureInfo.InvariantCulture)));
        identity.AddClaim(new(prefix + "scope", Scope));
        identity.AddClaim(new(prefix + "jti", TokenId));
        identity.AddClaim(new(prefix + "exp", ExpiresAt.ToString(CultureInfo.InvariantCulture)));
    }
    public static FinGateModuleSession? Find(ClaimsPrincipal? principal)
    {
        const string prefix = FinGateModuleSessions.ContextClaim;
        // Only an authenticated principal whose subject-type claim equals "session" gets past this
        // check. Any other principal yields null.
        if (principal?.Identity?.IsAuthenticated != true || principal.FindFirst(FinGateCaller.SubjectTypeClaim)?.Value != FinGateModuleSessions.SubjectType) return null;
        var tenant = principal.FindFirst(AbpClaimTypes.TenantId)?.Value;
        var version = ClaimValue("version"); var expires = ClaimValue("exp");
        // NumberStyles.None allows digits only, so values such as "-1", "+5" or " 5" fail to parse
        // and the result is null.
        if (!Guid.TryParse(tenant, out var tenantId) || !long.TryParse(version, NumberStyles.None, CultureInfo.InvariantCulture, out var parsedVersion) || !long.TryParse(expires, NumberStyles.None, CultureInfo.InvariantCulture, out var parsedExpires)) return null;
        // A missing string claim becomes "", which then fails IsValid, so a partial claim set
        // never produces a session.
        var value = new FinGateModuleSession(ClaimValue("module") ?? "", ClaimValue("id") ?? "", tenantId, parsedVersion, ClaimValue("scope") ?? "", ClaimValue("jti") ?? "", parsedExpires);
        return value.IsValid ? value : null;
        string? ClaimValue(string key) => principal.FindFirst(prefix + key)?.Value;
    }
    public static FinGateModuleSession Require(ClaimsPrincipal? principal) => Find(principal) ?? throw new AbpAuthorizationException();
}
