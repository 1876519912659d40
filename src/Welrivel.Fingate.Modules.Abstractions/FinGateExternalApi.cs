/*
 * Handles deprecation of external endpoints and the versioned path scheme under /api/ext.
 * ExternalApiAttribute turns its Deprecated and Sunset date strings into a FinGateApiDeprecation.
 * It requires that a Sunset comes with a Deprecated date and falls at least MinimumSupportMonths
 * after it. FinGateApiDeprecation renders the two dates as Deprecation and Sunset header values
 * and can rebuild itself from those headers. FinGateExternalApi decides whether a path is external
 * and reads the numeric version from the segment that follows the prefix.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Welrivel.Fingate.Modules;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true)]
public sealed class ExternalApiAttribute : Attribute
{
    public string? Deprecated { get; set; }

    public string? Sunset { get; set; }

    public FinGateApiDeprecation? GetDeprecation()
    {
        // With no Deprecated date, a Sunset on its own is rejected, and having neither set returns
        // null, which means the endpoint is not deprecated.
        if (Deprecated is null)
        {
            return Sunset is not null
                ? throw new InvalidOperationException("An external endpoint's Sunset requires its Deprecated date.")
                : null;
        }

        var deprecatedAt = Day(Deprecated, nameof(Deprecated));
        var sunsetAt = Sunset is null ? (DateTimeOffset?)null : Day(Sunset, nameof(Sunset));
        // A null sunsetAt makes the lifted comparison false, so an open-ended deprecation passes.
        // The test is strictly less-than, so a Sunset exactly twelve months after Deprecated is
        // accepted.
        if (sunsetAt < deprecatedAt.AddMonths(FinGateExternalApi.MinimumSupportMonths))
            throw new InvalidOperationException(
                $"An external version is served for at least {FinGateExternalApi.MinimumSupportMonths} months after its deprecation; Sunset {Sunset} is earlier.");
        return new FinGateApiDeprecation(deprecatedAt, sunsetAt);
    }

    private static DateTimeOffset Day(string value, string name)
    {
        if (!DateOnly.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            throw new InvalidOperationException($"An external endpoint's {name} date is yyyy-MM-dd, not '{value}'.");
        // Each date is taken as midnight UTC of that day, so both checks and headers are
        // independent of the server's time zone.
        return new DateTimeOffset(date.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero);
    }
}

public sealed record FinGateApiDeprecation(DateTimeOffset DeprecatedAt, DateTimeOffset? SunsetAt)
{
    public string DeprecationHeaderValue => "@" + DeprecatedAt.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The "r" format writes the RFC 1123 form in GMT, which FromHeaders parses back with the same
    /// specifier.
    /// </summary>
    public string? SunsetHeaderValue => SunsetAt?.ToString("r", CultureInfo.InvariantCulture);

    /// <summary>Builds it back from the response's own headers; null when they carry none.</summary>
    public static FinGateApiDeprecation? FromHeaders(string? deprecation, string? sunset)
    {
        // NumberStyles.None accepts digits only, so "@", "@-5" and "@ 5" all yield null, as do an
        // empty or missing header.
        if (deprecation is null || deprecation.Length < 1 || deprecation[0] != '@' ||
            !long.TryParse(deprecation[1..], NumberStyles.None, CultureInfo.InvariantCulture, out var seconds))
            return null;
        // A missing or unparseable Sunset header leaves SunsetAt null instead of discarding the
        // Deprecation that did parse.
        return new FinGateApiDeprecation(
            DateTimeOffset.FromUnixTimeSeconds(seconds),
            DateTimeOffset.TryParseExact(
                sunset, "r", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var at) ? at : null);
    }
}

/// <summary>An external version's predecessor remains reachable for a stated support window.</summary>
public static partial class FinGateExternalApi
{
    public const string RoutePrefix = "/api/ext";

    /// <summary>The form of an external API version segment.</summary>
    public const string VersionPattern = "^v[1-9][0-9]{0,2}$";

    public const string NotExposedErrorCode = "FinGate:EndpointNotExposed";

    public const string DeprecationHeader = "Deprecation";

    public const string SunsetHeader = "Sunset";

    public const int MinimumSupportMonths = 12;

    /// <summary>The version a request's path addresses; null when it is not an external version's.</summary>
    public static int? VersionOf(string path)
    {
        if (!IsExternalPath(path))
            return null;
        // Trace for "/api/ext/v2/accounts": the remainder "/v2/accounts" splits into ["", "v2",
        // "accounts"], and "v2" gives 2. For "/api/ext" itself, the remainder "" splits into [""],
        // whose length of 1 gives null.
        var segments = path[RoutePrefix.Length..].Split('/', 3);
        // AsSpan(1) skips the leading v or V, since the regex ignores case. The pattern admits
        // only 1 to 999 with no leading zero, so int.Parse cannot overflow here.
        return segments.Length >= 2 && IsVersion(segments[1])
            ? int.Parse(segments[1].AsSpan(1), CultureInfo.InvariantCulture)
            : null;
    }

    /// <summary>
    /// Requiring either the exact prefix or the prefix plus "/" keeps a path such as "/api/extra"
    /// from counting as external.
    /// </summary>
    public static bool IsExternalPath(string? path) =>
        path is not null &&
        (path.Equals(RoutePrefix, StringComparison.OrdinalIgnoreCase) ||
         path.StartsWith(RoutePrefix + "/", StringComparison.OrdinalIgnoreCase));

    public static bool IsVersion(string segment) => VersionRegex().IsMatch(segment);

    [GeneratedRegex(VersionPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex VersionRegex();
}
