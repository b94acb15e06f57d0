// Stand-in for the maker's UI control library: one entry of the AppBar menu.
namespace Renrorix.Blazor.UI.Controls.Models;

public class AppBarItem
{
    public string? Title { get; set; }
    public string? Icon { get; set; }
    public string? Url { get; set; }
    /// <summary>Active on every url under Url, not only on Url itself.</summary>
    public bool MatchByPrefix { get; set; }
    /// <summary>Opens in a new tab instead of routing in the app.</summary>
    public bool ExternalLink { get; set; }
    /// <summary>Shown as a badge when above zero.</summary>
    public int NumberBadge { get; set; }
    /// <summary>A disabled item is not shown.</summary>
    public bool IsEnable { get; set; } = true;
    public AppBarItemType Type { get; set; }
    public DeviceType DeviceType { get; set; } = DeviceType.Desktop | DeviceType.Tablet | DeviceType.Mobile;
}

public enum AppBarItemType
{
    Main,
    Divider
}

/// <summary>The screens an item is meant for; rendered as device-… classes.</summary>
[Flags]
public enum DeviceType
{
    Desktop = 1,
    Tablet = 2,
    Mobile = 4
}
