// Stand-in for the maker's UI control library: the toasts on screen; each leaves after its Time.
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Models.Toast;

namespace Renrorix.Blazor.UI.Controls.Services;

public class ToastService : IToastService
{
    private readonly List<ToastData> _toasts = [];

    public event Action? Changed;

    public ToastData[] Toasts
    {
        get { lock (_toasts) return _toasts.ToArray(); }
    }

    public void Show(ToastData toast)
    {
        lock (_toasts) _toasts.Add(toast);
        Changed?.Invoke();
        _ = ExpireAsync(toast);
    }

    public void ShowInfo(string text) => Show(new ToastData { Type = ToastType.Info, Text = text });

    public void ShowError(string text) => Show(new ToastData { Type = ToastType.Error, Text = text });

    /// <summary>An ApiException's message is its ErrorDetails' message.</summary>
    public void ShowError(Exception exception) => ShowError(exception.Message);

    public void Remove(ToastData toast)
    {
        bool removed;
        lock (_toasts) removed = _toasts.Remove(toast);
        if (removed)
            Changed?.Invoke();
    }

    private async Task ExpireAsync(ToastData toast)
    {
        await Task.Delay(toast.Time);
        Remove(toast);
    }
}
