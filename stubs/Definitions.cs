// Stands in for the ABP Framework packages (Volo.Abp.*) that the package registry here does not serve: all but Volo.Abp.Core.
using Volo.Abp.Features;
using Volo.Abp.Localization;
using Volo.Abp.Validation.StringValues;

namespace Volo.Abp.Features
{
    public class FeatureGroupDefinition(string name)
    {
        public string Name { get; } = name;

        public List<FeatureDefinition> Features { get; } = new();

        /// <summary>
        /// Takes only the toggle type and no description, unlike ABP's AddFeature, which accepts
        /// any IStringValueType and a description.
        /// </summary>
        public FeatureDefinition AddFeature(string name, string? defaultValue = null, ILocalizableString? displayName = null,
            bool isVisibleToClients = true, ToggleStringValueType? valueType = null)
        {
            var feature = new FeatureDefinition(name, defaultValue, displayName, isVisibleToClients, valueType);
            Features.Add(feature);
            return feature;
        }
    }

    public class FeatureDefinition(string name, string? defaultValue, ILocalizableString? displayName,
        bool isVisibleToClients, ToggleStringValueType? valueType)
    {
        public string Name { get; } = name;

        public string? DefaultValue { get; } = defaultValue;

        public ILocalizableString? DisplayName { get; } = displayName;

        public bool IsVisibleToClients { get; } = isVisibleToClients;

        public ToggleStringValueType? ValueType { get; } = valueType;

        public Dictionary<string, object?> Properties { get; } = new();

        public FeatureDefinition WithProperty(string key, object? value)
        {
            Properties[key] = value;
            return this;
        }
    }

    /// Enables what it is attached to only while its features are on: all of them, or any one.
    public class RequireFeaturesSimpleStateChecker<TState>(bool requiresAll, params string[] featureNames)
    {
        /// <summary>
        /// Only stores the names and nothing here evaluates them, unlike ABP's checker, which asks
        /// the feature checker whether they are enabled.
        /// </summary>
        public string[] FeatureNames { get; } = featureNames;

        public bool RequiresAll { get; } = requiresAll;
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    public class PermissionGroupDefinition(string name)
    {
        private readonly List<PermissionDefinition> permissions = new();

        public string Name { get; } = name;

        public PermissionDefinition AddPermission(string name)
        {
            var permission = new PermissionDefinition(name);
            permissions.Add(permission);
            return permission;
        }

        public List<PermissionDefinition> GetPermissionsWithChildren() =>
            permissions.SelectMany(p => p.WithChildren()).ToList();
    }

    public class PermissionDefinition(string name)
    {
        private readonly List<PermissionDefinition> children = new();

        public string Name { get; } = name;

        /// <summary>
        /// Holds plain objects here, where ABP types the list as
        /// ISimpleStateChecker&lt;PermissionDefinition&gt;.
        /// </summary>
        public List<object> StateCheckers { get; } = new();

        public Dictionary<string, object?> Properties { get; } = new();

        public PermissionDefinition AddChild(string name)
        {
            var child = new PermissionDefinition(name);
            children.Add(child);
            return child;
        }

        public PermissionDefinition WithProperty(string key, object? value)
        {
            Properties[key] = value;
            return this;
        }

        public PermissionDefinition RequireFeatures(params string[] features) => RequireFeatures(true, features);

        public PermissionDefinition RequireFeatures(bool requiresAll, params string[] features)
        {
            StateCheckers.Add(new RequireFeaturesSimpleStateChecker<PermissionDefinition>(requiresAll, features));
            return this;
        }

        internal IEnumerable<PermissionDefinition> WithChildren() => children.SelectMany(c => c.WithChildren()).Prepend(this);
    }
}
