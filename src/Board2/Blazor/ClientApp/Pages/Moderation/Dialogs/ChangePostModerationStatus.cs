/*
 * Dialog for changing a post's moderation status, with the int in Data passed to the moderation
 * service as the post key. OnInitializedAsync loads the current status so it can be highlighted.
 * BuildRenderTree lists every PostModerationStatus value as a clickable row that calls
 * ChangeStatus.
 */
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Renrorix.Blazor.UI.Controls.Modals;

namespace Board2.Blazor.ClientApp.Pages.Moderation.Dialogs;

public class ChangePostModerationStatus : DialogWithData<int>
{
    [Inject]
    public required IToastService ToastService { get; set; }

    [Inject]
    public required IPostModerationService PostModerationService { get; set; }

    private PostModerationStatus? CurrentStatus { get; set; }

    /// <summary>
    /// With no status loaded, as after a failed lookup, every row uses the secondary style.
    /// </summary>
    private string GetTextStyle(PostModerationStatus status)
    {
        if (CurrentStatus != null && CurrentStatus == status)
        {
            return "b-text-primary";
        }

        return "b-text-secondary";
    }
    
    private async Task ChangeStatus(PostModerationStatus status)
    {
        try
        {
            await PostModerationService.SetStatus(Data, status);
            
            ToastService.ShowInfo("Status was changed");
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        
        // Runs after both success and failure, so the dialog closes either way; a failure shows
        // only as a toast.
        Close();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var moderationData = await PostModerationService.Get(Data);
            CurrentStatus = moderationData.Status;
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
            // On a failed lookup the dialog closes at once, and CurrentStatus stays null.
            Close();
        }

        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-dialog-header");
        builder.AddContent(2, "Change status: ");
        builder.AddContent(3, Data);
        builder.CloseElement();
        builder.AddMarkupContent(4, "\n");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "b-dialog-content scrollbar");
        foreach (var status in Enum.GetValues<PostModerationStatus>())
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-hover p-12 " + GetTextStyle(status));
            // The foreach variable is fresh on each pass, so each row's handler sets its own
            // status; every row reuses sequence numbers 7 to 10, which is allowed inside a loop.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeStatus(status)));
            builder.AddContent(10, status);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
