namespace Board2.Shared.Extensions;

/// <summary>
/// Tag values in addresses: spaces become underscores and the rest is escaped, so
/// "long hair" is "/tag/long_hair" and reads back as "long hair".
/// </summary>
public static class TagUrlExtensions
{
    public static string FormatTagToUrl(this string value) => Uri.EscapeDataString(value.Trim().Replace(' ', '_'));

    /// <summary>The tag a (decoded) address segment names.</summary>
    public static string FormatTagFromUrl(this string value) => value.Replace('_', ' ').Trim();
}
