/*
 * Walks one module adapter through each job the library offers and prints what each gives. It
 * describes an Orders module and registers it, declares the module's enablement feature and the
 * permissions gated by it, then routes a session path and builds a principal carrying that
 * session. Finally it records usage for an integration caller, reads an external API version and
 * builds a step-up challenge. The one descriptor feeds every step, so its name, version and
 * endpoints decide all the output.
 */
using System.Security.Claims;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;
using Volo.Abp.Security.Claims;
using Welrivel.Fingate.Core.Authorization;
using Welrivel.Fingate.Core.Entitlements;
using Welrivel.Fingate.Modules;
using Welrivel.Fingate.Modules.Tokens;

// A module adapter describes its module, as Core reads it.
var orders = new FinGateModuleDescriptor("Orders", new Version(1, 2))
    .WithMeteredEndpoint("POST", "orders/{id}/submit")
    .WithSessionApi();
// Find is given lowercase "orders" yet returns the descriptor named "Orders", because lookup
// ignores case.
var options = new FinGateModuleOptions().Add(orders);
Console.WriteLine($"Module {options.Find("orders")?.Name}: routes {orders.RoutePrefix}, token audience {FinGateModuleTokens.Audience(orders)}");
// Prints true: the method matches whatever its case, and the path is the module prefix /api/orders
// followed by the declared template with 42 in place of {id}.
Console.WriteLine($"POST /api/orders/orders/42/submit metered: {orders.IsMetered("post", "/api/orders/orders/42/submit")}");

// Its enablement feature, and its permissions gated by it.
var feature = new FeatureGroupDefinition("FinGate").AddModuleFeature(orders);
Console.WriteLine($"Feature {feature.Name}, default {feature.DefaultValue}, version {feature.Properties[FinGateModuleFeatures.ModuleVersionProperty]}");
var permissions = new PermissionGroupDefinition("Orders");
// AddChild returns the child, so only Orders.Submit is marked external, not Orders.Default.
permissions.AddPermission(orders.BasePermission).AddChild("Orders.Submit").AsExternal();
foreach (var permission in permissions.RequireModuleFeature(orders).GetPermissionsWithChildren())
    Console.WriteLine($"Permission {permission.Name} requires {orders.EnablementFeature}: {FinGateModulePermissions.RequiresFeature(permission, orders.EnablementFeature)}");

// A session request, and the principal the host builds for it.
FinGateModuleSessions.TryRoute("/api/sdk/v1/orders/sessions/s-1", out var module, out var sessionId);
Console.WriteLine($"Session route: module {module}, session {sessionId}");
var tenantId = Guid.NewGuid();
var identity = new ClaimsIdentity("FinGate");
identity.AddClaim(new(FinGateCaller.SubjectTypeClaim, FinGateModuleTokens.SubjectTypes.Session));
identity.AddClaim(new(AbpClaimTypes.TenantId, tenantId.ToString()));
// AddClaims writes the session onto an identity that already carries the session subject type and
// the tenant id, which Require below needs in order to find it. The last argument is an expiry in
// Unix seconds, five minutes ahead.
new FinGateModuleSession(orders.Name, sessionId, tenantId, 1, "orders:read orders:submit", "token-1",
    DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds()).AddClaims(identity);
var session = FinGateModuleSession.Require(new ClaimsPrincipal(identity));
Console.WriteLine($"Session {session.Id} of tenant {session.TenantId} may submit: {session.HasScope("orders:submit")}");

// Usage recorded for billing, with the integration and the end user that called.
var caller = new ClaimsPrincipal(new ClaimsIdentity([
    new(FinGateCaller.SubjectTypeClaim, FinGateModuleTokens.SubjectTypes.Integration),
    new(AbpClaimTypes.ClientId, Guid.NewGuid().ToString()),
    new(FinGateEndUser.SourceClaim, "shop"), new(FinGateEndUser.UserIdClaim, "customer-7")], "FinGate"));
var usage = new UsageRecordedEto { EventId = Guid.NewGuid(), TenantId = tenantId, Module = orders.Name, OccurredAt = DateTime.UtcNow }
    .WithCaller(caller);
Console.WriteLine($"Usage of {usage.Module} by integration {usage.IntegrationId}, end user {usage.EndUserSource}/{usage.EndUserId}");

// An external API request's version, and the challenge for a stronger sign-in.
Console.WriteLine($"/api/ext/v2/orders is external version {FinGateExternalApi.VersionOf("/api/ext/v2/orders")}");
Console.WriteLine($"Step-up: {FinGateStepUp.Challenge("mfa", 300)}");
