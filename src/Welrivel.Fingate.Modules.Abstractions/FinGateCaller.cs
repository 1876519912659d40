/*
 * Reads who is calling from a request's claims, giving null rather than throwing whenever a claim
 * is missing or malformed.
 */
using System;
using System.Security.Claims;
using Volo.Abp.Security.Claims;
using Welrivel.Fingate.Modules.Tokens;

namespace Welrivel.Fingate.Modules;

public static class FinGateCaller
{
    public const string SubjectTypeClaim = "fingate.subject_type";

    /// <summary>
    /// AdmissionId reads this only as a GUID in hyphenated "D" form: the "N" form or an empty GUID
    /// gives null.
    /// </summary>
    public const string AdmissionClaim = "fingate.admission";

    /// Who made the request, when it is a user's; null otherwise.
    public static Guid? AdmissionId(ClaimsPrincipal? principal) =>
        Guid.TryParseExact(principal?.FindFirst(AdmissionClaim)?.Value, "D", out var id) && id != Guid.Empty
            ? id
            : null;

    /// <summary>
    /// Gives a value only when the subject type is the integration type; a client_id claim alone is
    /// not enough.
    /// </summary>
    public static Guid? IntegrationId(ClaimsPrincipal? principal) =>
        principal?.FindFirst(SubjectTypeClaim)?.Value == FinGateModuleTokens.SubjectTypes.Integration &&
        Guid.TryParseExact(principal.FindFirst(AbpClaimTypes.ClientId)?.Value, "D", out var id)
            ? id
            : null;
}
