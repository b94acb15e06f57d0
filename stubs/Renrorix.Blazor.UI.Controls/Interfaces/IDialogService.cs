// Stand-in for the maker's UI control library: opens dialogs over the page.
using Renrorix.Blazor.UI.Controls.Modals;

namespace Renrorix.Blazor.UI.Controls.Interfaces;

public interface IDialogService
{
    void Open<TDialog>(ModalContainerOptions? options = null) where TDialog : Dialog;

    void Open<TDialog, TData>(TData data, ModalContainerOptions? options = null) where TDialog : DialogWithData<TData>;

    /// <summary>The callback runs once the dialog closes with Result(value).</summary>
    void Open<TDialog, TResult>(Action<TResult> callback, ModalContainerOptions? options = null) where TDialog : DialogWithResult<TResult>;

    void Open<TDialog, TData, TResult>(TData data, Action<TResult> callback, ModalContainerOptions? options = null)
        where TDialog : DialogWithDataAndResult<TData, TResult>;

    void CloseAll();
}
