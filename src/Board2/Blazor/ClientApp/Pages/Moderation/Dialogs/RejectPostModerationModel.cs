/*
 * Form model for rejecting a post moderation; data annotations make Message required.
 */
using System.ComponentModel.DataAnnotations;

namespace Board2.Blazor.ClientApp.Pages.Moderation.Dialogs;

public class RejectPostModerationModel
{
    [Required(ErrorMessage = "You must provide message")]
    public string? Message { get; set; }
}
