// Stand-in for the maker's UI control library: the looks of AppButton.
namespace Renrorix.Blazor.UI.Controls.Enums;

public enum AppButtonStyle
{
    Primary,
    Secondary,
    Accent,
    Border,
    Outlined,
    Negative,
    Text
}
