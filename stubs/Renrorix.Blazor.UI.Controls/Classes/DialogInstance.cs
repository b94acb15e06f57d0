// Stand-in for the maker's UI control library: one open dialog, as the dialog host renders it.
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Renrorix.Blazor.UI.Controls.Classes;

public sealed class DialogInstance(Type componentType, IDictionary<string, object?> parameters,
    ModalContainerOptions options, Action<object?>? onResult, Action<DialogInstance> remove)
{
    public Type ComponentType { get; } = componentType;
    public IDictionary<string, object?> Parameters { get; } = parameters;
    public ModalContainerOptions Options { get; } = options;

    public void Close() => remove(this);

    /// <summary>Closes first, so a dialog the callback opens stays open.</summary>
    public void SetResult(object? result)
    {
        Close();
        onResult?.Invoke(result);
    }
}
