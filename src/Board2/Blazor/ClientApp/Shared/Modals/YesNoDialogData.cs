/*
 * Carries the message text that YesNoDialog shows above its buttons.
 */
namespace Board2.Blazor.ClientApp.Shared.Modals;

public class YesNoDialogData
{
    public required string Message { get; init; }
}
