/*
 * Shows a Follow or Followed button for the signed-in user and the target identified by TargetId.
 * The relation type is chosen by the TUserRelation type argument. On initialization the current
 * state is read once through the cache, from the relation service. A click adds or removes the
 * relation through a service resolved from a fresh DI scope. An anonymous click navigates to the
 * auth page, and a failed call shows an error toast and leaves the button as it was.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Services;
using Board2.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Board2.Shared.Interfaces;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models.UserRelations;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class FollowButton<TUserRelation> : ComponentBase where TUserRelation : UserRelation
{
    [Inject]
    public required IServiceScopeFactory ServiceScopeFactory { get; set; }

    [Inject]
    public required IUserStateService UserStateService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }

    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    [Inject]
    public required CacheState Cache { get; set; }

    [Parameter]
    [EditorRequired]
    public int TargetId { get; set; }

    /// <summary>
    /// Decides which button renders. It is set once at initialization and again only after a
    /// successful add or remove.
    /// </summary>
    public bool IsFollowed { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Both buttons are created with this component as the event receiver, so Blazor re-renders
        // it after Follow or UnFollow completes without an explicit StateHasChanged.
        if (IsFollowed)
        {
            builder.OpenComponent<AppButton>(0);
            builder.AddAttribute(1, "Style", AppButtonStyle.Outlined);
            builder.AddAttribute(2, "Text", "Followed");
            builder.AddAttribute(3, "InnerClass", "w-120");
            builder.AddAttribute(4, "Click", EventCallback.Factory.Create(this, UnFollow));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<AppButton>(5);
        builder.AddAttribute(6, "Style", AppButtonStyle.Primary);
        builder.AddAttribute(7, "Text", "Follow");
        builder.AddAttribute(8, "InnerClass", "w-120");
        builder.AddAttribute(9, "Click", EventCallback.Factory.Create(this, Follow));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        var currentUser = UserStateService.GetUser();
        // With no signed-in user the service is not queried and IsFollowed stays false, so the
        // Follow button shows.
        if (currentUser is not null)
        {
            // The scope is disposed when this block ends, so the service lives only for this one
            // query.
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IUserRelationService<TUserRelation>>();

            // The cache key holds the relation type, the target and the user.
            IsFollowed = await Cache.Get($"/isFollow_{typeof(TUserRelation).Name}/{TargetId}/{currentUser.Id}", async () =>
                    await service.Exists(TargetId, currentUser.Id))
                ;
        }

        await base.OnInitializedAsync();
    }

    public Task Follow()
    {
        return FollowCore(true);
    }

    public Task UnFollow()
    {
        return FollowCore(false);
    }

    /// <summary>
    /// Shared by both buttons: true adds the relation and false removes it, with the target first
    /// and the user second in both calls.
    /// </summary>
    private async Task FollowCore(bool isFollow)
    {
        var currentUser = UserStateService.GetUser();
        if (currentUser is null)
        {
            // An anonymous visitor is sent to sign in instead of getting an error.
            NavigationManager.NavigateToAuth();
            return;
        }

        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IUserRelationService<TUserRelation>>();

            if (isFollow)
            {
                await service.Add(TargetId, currentUser.Id);
            }
            else
            {
                await service.Remove(TargetId, currentUser.Id);
            }

            // This runs only if the service call did not throw, so a failure keeps the previous
            // button state.
            IsFollowed = isFollow;
        }
        catch (Exception ex)
        {
            // Any exception from scope creation or the service is shown to the user rather than
            // propagated.
            ToastService.ShowError(ex);
        }
    }
}
