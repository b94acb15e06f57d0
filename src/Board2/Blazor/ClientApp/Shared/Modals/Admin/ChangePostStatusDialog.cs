/*
 * Lists every PostStatus value as a clickable row in a modal and highlights the post's current
 * status. A click sends the chosen status for the post in Data to the post service. Success shows
 * an info toast and closes the dialog. Failure shows an error toast and leaves the dialog open for
 * another try.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Shared.Modals.Admin;

/// <inheritdoc />
public class ChangePostStatusDialog : DialogWithData<Post>
{
    [Inject]
    public required IPostService PostService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-modal-content");
        // Rows follow the enum's declaration order. Each loop pass reuses sequence numbers 2 to
        // 11, so the renderer matches rows by their position.
        PostStatus[] statuses = Enum.GetValues<PostStatus>();
        for (int i = 0; i < statuses.Length; i++)
        {
            // Copied into a local on each iteration so each click handler captures its own status
            // rather than the shared loop index.
            PostStatus status = statuses[i];
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "b-modal-row b-hover");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            {
                await ChangeStatus(status);
            }));
            // The status that equals the post's current one gets the primary text class, and every
            // other status gets the secondary class.
            if (base.Data.Status == status)
            {
                builder.OpenElement(5, "span");
                builder.AddAttribute(6, "class", "b-text-primary");
                builder.AddContent(7, status);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, "class", "b-text-secondary");
                builder.AddContent(10, status);
                builder.CloseElement();
            }
            builder.CloseElement();
            // Dividers go only between rows, so three statuses give dividers after rows 0 and 1
            // and none after the last.
            if (i < statuses.Length - 1)
            {
                builder.AddMarkupContent(11, "<div class=\"divider\"></div>");
            }
        }
        builder.CloseElement();
    }

    private async Task ChangeStatus(PostStatus status)
    {
        // IsLoading ignores further clicks while a request is pending, and the finally block
        // resets it after both success and failure.
        if (!base.IsLoading)
        {
            base.IsLoading = true;
            try
            {
                await PostService.ChangeStatus(base.Data.Id, status);
                ToastService.ShowInfo("Status was changed");
                Close();
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex);
            }
            finally
            {
                base.IsLoading = false;
            }
        }
    }
}
