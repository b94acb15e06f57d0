// Stand-in for the maker's UI control library: the list of open dialogs, newest last.
using Renrorix.Blazor.UI.Controls.Classes;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;

namespace Renrorix.Blazor.UI.Controls.Services;

public class DialogService : IDialogService
{
    private readonly List<DialogInstance> _dialogs = [];

    public IReadOnlyList<DialogInstance> Dialogs => _dialogs;

    public event Action? Changed;

    public void Open<TDialog>(ModalContainerOptions? options = null) where TDialog : Dialog =>
        Add(typeof(TDialog), new Dictionary<string, object?>(), null, options);

    public void Open<TDialog, TData>(TData data, ModalContainerOptions? options = null) where TDialog : DialogWithData<TData> =>
        Add(typeof(TDialog), WithData(data), null, options);

    public void Open<TDialog, TResult>(Action<TResult> callback, ModalContainerOptions? options = null) where TDialog : DialogWithResult<TResult> =>
        Add(typeof(TDialog), new Dictionary<string, object?>(), r => callback((TResult)r!), options);

    public void Open<TDialog, TData, TResult>(TData data, Action<TResult> callback, ModalContainerOptions? options = null)
        where TDialog : DialogWithDataAndResult<TData, TResult> =>
        Add(typeof(TDialog), WithData(data), r => callback((TResult)r!), options);

    public void CloseAll()
    {
        if (_dialogs.Count == 0)
            return;
        _dialogs.Clear();
        Changed?.Invoke();
    }

    private static Dictionary<string, object?> WithData<TData>(TData data) => new() { ["Data"] = data };

    private void Add(Type type, Dictionary<string, object?> parameters, Action<object?>? onResult, ModalContainerOptions? options)
    {
        _dialogs.Add(new DialogInstance(type, parameters, options ?? new ModalContainerOptions(), onResult, Remove));
        Changed?.Invoke();
    }

    private void Remove(DialogInstance dialog)
    {
        if (_dialogs.Remove(dialog))
            Changed?.Invoke();
    }
}
