// Stand-in for the maker's UI control library: joins CSS class names.
namespace Renrorix.Blazor.UI.Controls.Extensions;

public static class CssExtensions
{
    /// <summary>"b-chip".Css("mr-8", null, "selected") gives "b-chip mr-8 selected".</summary>
    public static string Css(this string baseClass, params string?[] classes) =>
        string.Join(' ', classes.Where(c => !string.IsNullOrWhiteSpace(c)).Prepend(baseClass));
}
