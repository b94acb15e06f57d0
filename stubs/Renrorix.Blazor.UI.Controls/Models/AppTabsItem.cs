// Stand-in for the maker's UI control library: one tab of AppTabs, a title linking to a url.
namespace Renrorix.Blazor.UI.Controls.Models;

public class AppTabsItem(string title, string url)
{
    public string Title { get; } = title;
    public string Url { get; } = url;
}
