// Stand-in for the maker's UI control library: short messages in a corner of the page.
using Renrorix.Blazor.UI.Controls.Models.Toast;

namespace Renrorix.Blazor.UI.Controls.Interfaces;

public interface IToastService
{
    void Show(ToastData toast);
    void ShowInfo(string text);
    void ShowError(string text);
    void ShowError(Exception exception);
}
