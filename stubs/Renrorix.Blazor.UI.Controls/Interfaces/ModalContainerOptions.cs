// Stand-in for the maker's UI control library: how a dialog sits over the page.
namespace Renrorix.Blazor.UI.Controls.Interfaces;

public class ModalContainerOptions
{
    public ModalContainerOptionsSize Size { get; set; }
    public DialogPosition Position { get; set; }
    public DialogBackground Background { get; set; }
    public OverlayMode OverlayMode { get; set; }
}

/// <summary>Auto sizes the box to its content.</summary>
public enum ModalContainerOptionsSize
{
    Auto,
    Small,
    Medium,
    Large,
    Sm = Small
}

public enum DialogPosition
{
    Center,
    Top
}

public enum DialogBackground
{
    Overlay,
    Blur,
    Light
}

/// <summary>Auto shades the page only under the lowest dialog; Visible shades under this one too.</summary>
public enum OverlayMode
{
    Auto,
    Visible
}
