namespace Board2.Blazor.ClientApp.Pages.Moderation.Dialogs
{
    public class RejectPostModerationModel
    {
        /// <summary>
        /// Reason text entered when rejecting an item. Null until the user types one.
        /// </summary>
        public string? Message { get; set; }
    }
}
