/*
 * Answer passed to a yes/no dialog callback; Yes is zero.
 */
namespace Board2.Blazor.ClientApp.Shared.Modals;

public enum YesNoDialogResult
{
    Yes,
    No
}
