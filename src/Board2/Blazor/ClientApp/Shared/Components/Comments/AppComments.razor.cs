/*
 * Code-behind for a comment thread on one target, optionally under a parent comment. It owns a
 * loadable provider for the listed comments and a form model for posting a new one. Submitting
 * requires a signed-in user, sends the text through the comment service and then resets the
 * provider so the list reloads.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Services.ItemProviders.Comments;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Shared.Components.Comments;

public partial class AppComments<TComment> : ComponentBase where TComment : Comment
{
    [Inject] public ICommentService<TComment> CommentService { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IServiceScopeFactory ServiceScopeFactory { get; set; }
    [Inject] public IUserStateService UserStateService { get; set; }
    [Parameter] [EditorRequired] public int TargetId { get; set; }
    [Parameter] public int? ParentId { get; set; }
    public bool IsLoading { get; set; }
    public PostCommentLoadableItemsProvider<TComment>? Provider { get; set; }
    
    public CommentRequest Model { get; set; } = new();
    protected override async Task OnParametersSetAsync()
    {
        // The provider is built once with TargetId and ParentId. Later parameter sets forward only
        // TargetId, so a changed ParentId does not reach the existing provider.
        if (Provider == null)
        {
            Provider = new PostCommentLoadableItemsProvider<TComment>(ServiceScopeFactory, TargetId, ParentId);
        }
        else
        {
            await Provider.SetTargetId(TargetId);
        }
        
        await base.OnParametersSetAsync();
    }

    public async Task OnCommentSubmit()
    {
        var user = UserStateService.GetUser();
        if (user == null)
        {
            NavigationManager.NavigateToAuth();
            return;
        }
        
        if (Provider == null) return;

        IsLoading = true;

        try
        {
            await CommentService.Add(TargetId, ParentId, user.Id, Model.Text!);
            // The text is cleared only once it was saved, so a failed submit keeps it.
            Model.Text = null;
        }
        catch (Exception e)
        {
            // Only the exception message is shown, and the error is not rethrown.
            ToastService.ShowError(e.Message);
        }
        
        // This runs both after success and after a caught failure, so the list reloads either way.
        await Provider.Reset();
        
        IsLoading = false;
    }
}
