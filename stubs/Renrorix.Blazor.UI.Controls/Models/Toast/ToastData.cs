// Stand-in for the maker's UI control library: one toast and how long it stays.
namespace Renrorix.Blazor.UI.Controls.Models.Toast;

public class ToastData(int time)
{
    /// <summary>Milliseconds a toast stays on screen.</summary>
    public const int DefaultTime = 5000;

    public ToastData() : this(DefaultTime) { }

    public int Time { get; } = time;
    public ToastType Type { get; set; }
    public string? Text { get; set; }
    public string? Icon { get; set; }
    public string? LinkText { get; set; }
    public string? LinkUrl { get; set; }
}

public enum ToastType
{
    Info,
    Success,
    Error
}
