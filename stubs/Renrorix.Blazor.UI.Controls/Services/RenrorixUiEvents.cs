// Stand-in for the maker's UI control library: browser scroll/resize events (from renrorix.js) and menu toggles.
using Microsoft.JSInterop;

namespace Renrorix.Blazor.UI.Controls.Services;

public class RenrorixUiEvents
{
    /// <summary>The page is scrolled near its bottom.</summary>
    public event Action? OnBottomScroll;

    /// <summary>The window was resized to (width, height).</summary>
    public event Action<int, int>? OnResize;

    /// <summary>AppBar opens or closes its menu (small screens).</summary>
    public event Action? OnMainMenu;

    /// <summary>AppBar switches between its wide and narrow menu (large screens).</summary>
    public event Action? OnMainWide;

    public void NotifyMainMenu() => OnMainMenu?.Invoke();

    public void NotifyMainWide() => OnMainWide?.Invoke();

    [JSInvokable]
    public void NotifyBottomScroll() => OnBottomScroll?.Invoke();

    [JSInvokable]
    public void NotifyResize(int width, int height) => OnResize?.Invoke(width, height);
}
