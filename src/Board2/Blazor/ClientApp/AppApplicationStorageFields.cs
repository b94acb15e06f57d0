/*
 * Constant string keys for stored app settings; the IsLightTheme key is the literal text
 * IsLightTheme.
 */
namespace Board2.Blazor.ClientApp;

public static class AppApplicationStorageFields
{
    public const string IsLightTheme = nameof(IsLightTheme);
    public const string GridView = "grid_view";
    public const string PostSearchTagBlacklistType = "post_search-tag_blacklist-type";
}
