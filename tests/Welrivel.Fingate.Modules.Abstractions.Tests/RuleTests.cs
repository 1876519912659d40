/*
 * Pins the edge rules beneath the jobs: which names, service types and retentions a descriptor
 * refuses, exactly which requests are metered or routed as sessions, and how module gating avoids
 * doubling a checker. It also covers which claims are too malformed to read, when a session is
 * invalid, how scopes and versions match, and what a deprecation must satisfy.
 */
using System.Security.Claims;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;
using Volo.Abp.Security.Claims;
using Volo.Abp.Validation.StringValues;
using Welrivel.Fingate.Core.Entitlements;
using Welrivel.Fingate.Modules.TenantData;
using static Welrivel.Fingate.Modules.Tests.JobTests;

namespace Welrivel.Fingate.Modules.Tests;

/// <summary>
/// Abstract implementations of the marker interfaces, used only to show that WithTenantData and
/// WithTenantDataRetention refuse a class.
/// </summary>
public abstract class OrdersData : IOrdersData
{
    public abstract Task<TenantDataPurgeResultDto> PurgeAsync(Guid tenantId);
}

public abstract class OrdersRetention : IOrdersRetention
{
    public abstract Task<TenantDataRetentionDto> GetRetentionAsync(Guid tenantId);
}

/// The rules the jobs rest on.
public class RuleTests
{
    /// <summary>
    /// Refused: a lowercase first letter, a hyphen, a PascalCase name of 33 characters, and null.
    /// Assert.Throws wants the exact type, so null must give ArgumentException itself.
    /// </summary>
    [Theory]
    [InlineData("orders")]
    [InlineData("Order-Lines")]
    [InlineData("OrdersOrdersOrdersOrdersOrdersOrd")]
    [InlineData(null)]
    public void Refuses_a_name_that_is_not_PascalCase(string? name) =>
        Assert.Throws<ArgumentException>(() => new FinGateModuleDescriptor(name!, new Version(1, 0)));

    [Fact]
    public void Refuses_implementations_and_an_empty_retention()
    {
        Assert.Throws<ArgumentException>(() => Orders().WithTenantData<OrdersData>());
        Assert.Throws<ArgumentException>(() => Orders().WithTenantDataRetention<OrdersRetention>());
        Assert.Throws<ArgumentOutOfRangeException>(() => Orders().WithRecordRetention(TimeSpan.Zero));
    }

    /// <summary>
    /// "get" matches the declared "GET". An empty id segment does not fill {id}, another module's
    /// prefix does not count, and a path missing /lines is not metered.
    /// </summary>
    [Theory]
    [InlineData("get", "/api/orders/orders/42/lines", true)]
    [InlineData("GET", "/api/orders/orders//lines", false)]
    [InlineData("GET", "/api/billing/orders/42/lines", false)]
    [InlineData("GET", "/api/orders/orders/42", false)]
    public void Meters_only_the_declared_endpoint(string method, string path, bool metered) =>
        Assert.Equal(metered, Orders().WithMeteredEndpoint("GET", "orders/{id}/lines").IsMetered(method, path));

    [Fact]
    public void Defines_a_toggle_off_by_default_without_a_version_unless_given()
    {
        var feature = new FeatureGroupDefinition("FinGate").AddModuleFeature("Orders");

        Assert.Equal(("false", true), (feature.DefaultValue, feature.IsVisibleToClients));
        Assert.IsType<ToggleStringValueType>(feature.ValueType);
        Assert.Equal("Orders", feature.Properties[FinGateModuleFeatures.ModuleProperty]);
        Assert.False(feature.Properties.ContainsKey(FinGateModuleFeatures.ModuleVersionProperty));
    }

    [Fact]
    public void Adds_the_module_feature_only_where_it_is_not_already_required()
    {
        var group = new PermissionGroupDefinition("Orders");
        var required = group.AddPermission("Orders.Default").RequireFeatures("Orders.Enabled");
        var either = group.AddPermission("Orders.Export").RequireFeatures(false, "Orders.Enabled", "Billing.Enabled");

        // Orders.Default already requires the feature with requires-all, so it gets no second
        // checker. Orders.Export requires it only as one of any, which does not count, so the
        // module's checker is added as a second.
        group.RequireModuleFeature(Orders());

        Assert.Single(required.StateCheckers);
        Assert.Equal(2, either.StateCheckers.Count);
        Assert.True(FinGateModulePermissions.RequiresFeature(either, "Orders.Enabled"));
    }

    [Fact]
    public void Reads_the_caller_only_from_well_formed_claims()
    {
        Assert.Null(FinGateCaller.AdmissionId(Principal((FinGateCaller.AdmissionClaim, Guid.NewGuid().ToString("N")))));
        Assert.Null(FinGateCaller.AdmissionId(Principal((FinGateCaller.AdmissionClaim, Guid.Empty.ToString()))));
        // Under subject type admin the client_id is ignored, and WithCaller records no end user
        // even though end-user claims are present.
        var admin = Principal((FinGateCaller.SubjectTypeClaim, "admin"), (AbpClaimTypes.ClientId, Client.ToString()),
            (FinGateEndUser.SourceClaim, "shop"), (FinGateEndUser.UserIdClaim, "customer-7"));
        Assert.Null(FinGateCaller.IntegrationId(admin));
        Assert.Null(new UsageRecordedEto().WithCaller(admin).EndUserId);
        // Both source and user id are needed: with one missing, Find gives null while Require
        // throws BusinessException carrying RequiredErrorCode.
        Assert.Null(FinGateEndUser.Find(Integration((FinGateEndUser.SourceClaim, "shop"))));
        var error = Assert.Throws<BusinessException>(() => FinGateEndUser.Require(Integration((FinGateEndUser.UserIdClaim, "customer-7"))));
        Assert.Equal(FinGateEndUser.RequiredErrorCode, error.Code);
    }

    /// <summary>
    /// Refused in turn: version v2, tokens in place of sessions, a dot in the session id, and sdkx
    /// in place of sdk.
    /// </summary>
    [Theory]
    [InlineData("/api/sdk/v2/orders/sessions/s-1")]
    [InlineData("/api/sdk/v1/orders/tokens/s-1")]
    [InlineData("/api/sdk/v1/orders/sessions/s.1")]
    [InlineData("/api/sdkx/v1/orders/sessions/s-1")]
    public void Routes_only_session_paths(string path) => Assert.False(FinGateModuleSessions.TryRoute(path, out _, out _));

    /// <summary>
    /// Another subject type, or a scope listed twice, yields no session: Find gives null and
    /// Require throws.
    /// </summary>
    [Theory]
    [InlineData("admin", "orders:read")]
    [InlineData("session", "orders:read orders:read")]
    public void Finds_no_session_under_another_subject_or_when_invalid(string subjectType, string scope)
    {
        var principal = Principal((FinGateCaller.SubjectTypeClaim, subjectType), (AbpClaimTypes.TenantId, Tenant.ToString()));
        new FinGateModuleSession("Orders", "s-1", Tenant, 1, scope, "token-1", 1_900_000_000).AddClaims((ClaimsIdentity)principal.Identity!);

        Assert.Null(FinGateModuleSession.Find(principal));
        Assert.Throws<AbpAuthorizationException>(() => FinGateModuleSession.Require(principal));
    }

    /// <summary>
    /// "Orders:Read" appears in the session's scope string yet is not granted; only "orders:read"
    /// is.
    /// </summary>
    [Theory]
    [InlineData("orders:read", true)]
    [InlineData("orders:write", false)]
    [InlineData("Orders:Read", false)]
    public void Has_only_its_own_scopes(string scope, bool has) =>
        Assert.Equal(has, new FinGateModuleSession("Orders", "s-1", Tenant, 1, "orders:read Orders:Read", "token-1", 1).HasScope(scope));

    /// <summary>
    /// The v may be uppercase. A path with no version segment, a first segment other than exactly
    /// ext, or version 0 gives null.
    /// </summary>
    [Theory]
    [InlineData("/api/ext/V12/orders", 12)]
    [InlineData("/api/ext", null)]
    [InlineData("/api/extra/v1/orders", null)]
    [InlineData("/api/ext/v0/orders", null)]
    public void Reads_the_external_version(string path, int? version) => Assert.Equal(version, FinGateExternalApi.VersionOf(path));

    /// <summary>
    /// Refused: a sunset without a deprecation, a date not in year-month-day form, and a sunset one
    /// day short of a year after deprecation, while JobTests accepts exactly one year.
    /// </summary>
    [Theory]
    [InlineData(null, "2027-01-15")]
    [InlineData("15.01.2026", null)]
    [InlineData("2026-01-15", "2027-01-14")]
    public void Refuses_a_deprecation_that_breaks_its_rules(string? deprecated, string? sunset) =>
        Assert.Throws<InvalidOperationException>(() => new ExternalApiAttribute { Deprecated = deprecated, Sunset = sunset }.GetDeprecation());

    [Fact]
    public void Reads_no_deprecation_where_there_is_none()
    {
        Assert.Null(new ExternalApiAttribute().GetDeprecation());
        // A deprecation header without the leading @ is not read, while one with @ is, and an
        // unparsable sunset then leaves SunsetAt null instead of failing.
        Assert.Null(FinGateApiDeprecation.FromHeaders("1768435200", null));
        Assert.Null(FinGateApiDeprecation.FromHeaders("@1768435200", "soon")!.SunsetAt);
    }
}
