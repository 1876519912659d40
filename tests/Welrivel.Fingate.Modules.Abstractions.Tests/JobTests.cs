/*
 * Runs each job of the library once, as a module adapter would: describing and registering a
 * module, metering, declaring features and permissions, reading the caller, recording usage,
 * routing sessions, versioning and deprecating the external API, step-up challenges and the ABP
 * dependencies. RuleTests imports the static helpers here through using static, so changing a
 * helper changes both test classes.
 */
using System.Reflection;
using System.Security.Claims;
using Volo.Abp;
using Volo.Abp.Authorization;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.EventBus;
using Volo.Abp.Features;
using Volo.Abp.Modularity;
using Volo.Abp.Security.Claims;
using Welrivel.Fingate.Core.Authorization;
using Welrivel.Fingate.Core.Entitlements;
using Welrivel.Fingate.Modules.TenantData;
using Welrivel.Fingate.Modules.Tokens;

namespace Welrivel.Fingate.Modules.Tests;

/// <summary>
/// These are interfaces deriving from the tenant data contracts, because WithTenantData and
/// WithTenantDataRetention refuse classes, as RuleTests shows.
/// </summary>
public interface IOrdersData : ITenantDataAppService;

public interface IOrdersRetention : ITenantDataRetentionAppService;

/// One test for each job the library offers, as a module adapter calls it.
public class JobTests
{
    /// <summary>
    /// Fresh for each test run and shared by every test in both classes. Integration puts Client
    /// into client_id, so IntegrationId results are compared against it.
    /// </summary>
    internal static readonly Guid Tenant = Guid.NewGuid(), Client = Guid.NewGuid();

    /// <summary>
    /// Builds a new descriptor on each call, so the With chains of one test never reach another.
    /// </summary>
    internal static FinGateModuleDescriptor Orders() => new("Orders", new Version(1, 2));

    /// <summary>
    /// A non-empty authentication type makes the identity authenticated; the claims are added in
    /// the order given.
    /// </summary>
    internal static ClaimsPrincipal Principal(params (string Type, string Value)[] claims) =>
        new(new ClaimsIdentity(claims.Select(c => new Claim(c.Type, c.Value)), "test"));

    /// <summary>
    /// Subject type integration and client_id come first, followed by the extra claims through the
    /// collection spread.
    /// </summary>
    internal static ClaimsPrincipal Integration(params (string, string)[] more) => Principal(
        [(FinGateCaller.SubjectTypeClaim, "integration"), (AbpClaimTypes.ClientId, Client.ToString()), .. more]);

    [Fact]
    public void Describes_and_declares_a_module()
    {
        var orders = Orders().WithSessionApi().WithTenantData<IOrdersData>().WithTenantDataRetention<IOrdersRetention>()
            .WithRecordRetention(TimeSpan.FromDays(30));
        var options = new FinGateModuleOptions().Add(orders);

        Assert.Equal(("/api/orders", "Orders.Default", "Orders.Enabled"), (orders.RoutePrefix, orders.BasePermission, orders.EnablementFeature));
        Assert.Equal((typeof(IOrdersData), typeof(IOrdersRetention)), (orders.TenantDataService, orders.TenantDataRetentionService));
        // Lookup ignores case, and Add refuses a second module whose name differs only in case,
        // whatever its version.
        Assert.Same(orders, options.Find("ORDERS"));
        Assert.Throws<InvalidOperationException>(() => options.Add(new FinGateModuleDescriptor("ORDERS", new Version(1, 0))));
        // The token audience and the instance service name are both the lowercased module name.
        Assert.Equal(("orders", "orders"), (FinGateModuleTokens.Audience(orders), FinGateInstances.ServiceOf(orders)));
    }

    [Fact]
    public void Meters_endpoints_under_the_module_prefix()
    {
        var orders = Orders().WithMeteredEndpoint("POST", "/orders/{id}/submit");

        // The template was declared with a leading slash and still matches under /api/orders, but
        // a path that stops before /submit is not metered.
        Assert.True(orders.IsMetered("POST", "/api/orders/orders/42/submit"));
        Assert.False(orders.IsMetered("POST", "/api/orders/orders/42"));
    }

    [Fact]
    public void Defines_the_enablement_feature()
    {
        var group = new FeatureGroupDefinition("FinGate");
        // The descriptor overload passes the contracts version, which is stored as "1.2" from
        // Version(1, 2).
        var feature = group.AddModuleFeature(Orders());

        Assert.Equal("Orders.Enabled", feature.Name);
        Assert.Equal("Orders", feature.Properties[FinGateModuleFeatures.ModuleProperty]);
        Assert.Equal("1.2", feature.Properties[FinGateModuleFeatures.ModuleVersionProperty]);
        Assert.Same(feature, Assert.Single(group.Features));
    }

    [Fact]
    public void Gates_permissions_by_the_feature()
    {
        var group = new PermissionGroupDefinition("Orders");
        var submit = group.AddPermission("Orders.Default").AddChild("Orders.Submit").AsExternal();

        // Called after the child was added, and it gates the whole tree: Orders.Default and
        // Orders.Submit.
        group.RequireModuleFeature(Orders());

        Assert.All(group.GetPermissionsWithChildren(), p => Assert.True(FinGateModulePermissions.RequiresFeature(p, "Orders.Enabled")));
        Assert.Equal(true, submit.Properties[FinGatePermissionExtensions.ExternalProperty]);
    }

    [Fact]
    public void Knows_the_caller()
    {
        var admission = Guid.NewGuid();
        var caller = Integration((FinGateCaller.AdmissionClaim, admission.ToString()),
            (FinGateEndUser.SourceClaim, "shop"), (FinGateEndUser.UserIdClaim, "customer-7"));

        Assert.Equal(admission, FinGateCaller.AdmissionId(caller));
        Assert.Equal(Client, FinGateCaller.IntegrationId(caller));
        // FinGateEndUser compares by value, so a new instance with the same source and user id is
        // equal.
        Assert.Equal(new FinGateEndUser("shop", "customer-7"), FinGateEndUser.Require(caller));
    }

    [Fact]
    public void Records_usage_with_the_caller()
    {
        var usage = new UsageRecordedEto().WithCaller(Integration((FinGateEndUser.SourceClaim, "shop"), (FinGateEndUser.UserIdClaim, "customer-7")));

        Assert.Equal((Client, "shop", "customer-7"), (usage.IntegrationId, usage.EndUserSource, usage.EndUserId));
        Assert.Equal("FinGate.UsageRecorded", typeof(UsageRecordedEto).GetCustomAttribute<EventNameAttribute>()!.Name);
    }

    [Fact]
    public void Routes_and_finds_a_module_session()
    {
        Assert.True(FinGateModuleSessions.TryRoute("/api/sdk/v1/orders/sessions/s-1", out var module, out var id));
        var session = new FinGateModuleSession(module, id, Tenant, 3, "orders:read orders:submit", "token-1", 1_900_000_000);
        // The principal supplies the session subject type, and AddClaims then adds the session's
        // own claims to this same identity.
        var principal = Principal((FinGateCaller.SubjectTypeClaim, "session"), (AbpClaimTypes.TenantId, Tenant.ToString()));
        session.AddClaims((ClaimsIdentity)principal.Identity!);

        Assert.Equal(session, FinGateModuleSession.Require(principal));
        Assert.Throws<AbpAuthorizationException>(() => FinGateModuleSession.Require(Principal()));
    }

    [Fact]
    public void Versions_and_deprecates_external_api()
    {
        var deprecation = new ExternalApiAttribute { Deprecated = "2026-01-15", Sunset = "2027-01-15" }.GetDeprecation()!;

        Assert.Equal(2, FinGateExternalApi.VersionOf("/api/ext/v2/orders"));
        Assert.Equal(new DateTimeOffset(2027, 1, 15, 0, 0, 0, TimeSpan.Zero), deprecation.SunsetAt);
        // The header values a deprecation writes read back through FromHeaders to an equal
        // deprecation.
        Assert.Equal(deprecation, FinGateApiDeprecation.FromHeaders(deprecation.DeprecationHeaderValue, deprecation.SunsetHeaderValue));
    }

    [Fact]
    public void Challenges_for_step_up() => Assert.Equal(
        "Bearer error=\"insufficient_user_authentication\", error_description=\"A more recent or stronger authentication is required\", acr_values=\"mfa\", max_age=300",
        FinGateStepUp.Challenge("mfa", 300));

    /// <summary>
    /// Assert.Equal compares the arrays in order, so DependsOn must list these modules in exactly
    /// this order.
    /// </summary>
    [Fact]
    public void Declares_its_abp_dependencies() => Assert.Equal(
        [typeof(Volo.Abp.Authorization.AbpAuthorizationAbstractionsModule), typeof(Volo.Abp.Application.AbpDddApplicationContractsModule),
            typeof(Volo.Abp.EventBus.Abstractions.AbpEventBusAbstractionsModule), typeof(AbpFeaturesModule)],
        typeof(FinGateModulesAbstractionsModule).GetCustomAttribute<DependsOnAttribute>()!.DependedTypes);
}
