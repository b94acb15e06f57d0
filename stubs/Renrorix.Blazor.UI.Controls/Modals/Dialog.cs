// Stand-in for the maker's UI control library: the bases of every dialog the dialog service opens.
using Microsoft.AspNetCore.Components;
using Renrorix.Blazor.UI.Controls.Classes;

namespace Renrorix.Blazor.UI.Controls.Modals;

public abstract class Dialog : ComponentBase
{
    /// <summary>Given by the dialog host; null when the dialog is rendered on its own.</summary>
    [CascadingParameter] public DialogInstance? Instance { get; set; }

    public bool IsLoading { get; set; }

    /// <summary>The refusal a dialog's form shows in its FormError.</summary>
    public Core.ErrorDetails? Error { get; set; }

    /// <summary>Closes without a result, so no callback runs.</summary>
    public void Close() => Instance?.Close();
}

public abstract class DialogWithData<TData> : Dialog
{
    [Parameter] public TData Data { get; set; } = default!;
}

public abstract class DialogWithResult<TResult> : Dialog
{
    /// <summary>Closes the dialog and hands the value to the opener's callback.</summary>
    public void Result(TResult result) => Instance?.SetResult(result);
}

public abstract class DialogWithDataAndResult<TData, TResult> : DialogWithResult<TResult>
{
    [Parameter] public TData Data { get; set; } = default!;
}
