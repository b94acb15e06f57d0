/*
 * Shows the followers of the user given by UserId. It wraps a
 * LoadableItemsUserRelations<UserFollow> set to ByTarget and passes it child content that draws
 * one UserShortInfo per loaded relation. That child content reads Items from the same list
 * component, which it reaches through the reference captured at the end of the method.
 */
using Board2.Shared.Models;
using Board2.Shared.Models.UserRelations;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Users;
using Board2.Blazor.ClientApp.Models.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserFollowersList : ComponentBase
{
    [Parameter, EditorRequired] public int UserId { get; set; }
    
    private LoadableItemsUserRelations<UserFollow>? _relationsList;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LoadableItemsUserRelations<UserFollow>>(0);
        // Together with ByTarget, each relation's User is drawn at 32, not its Target.
        // UserFollowingList pairs ByUser with Target instead.
        builder.AddAttribute(1, "Type", UserRelationLoadableItemsProviderType.ByTarget);
        builder.AddAttribute(2, "Id", UserId);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(childBuilder =>
        {
            // _relationsList is set by the reference capture only after the first render, so the
            // first pass renders nothing. Items appear on later renders of the loadable list.
            if (_relationsList != null)
            {
                foreach (var follow in _relationsList.Items)
                {
                    childBuilder.OpenComponent<UserShortInfo>(4);
                    childBuilder.AddAttribute(5, "User", follow.User);
                    childBuilder.CloseComponent();
                }
            }
        }));
        // Stores the rendered list instance so the ChildContent lambda can read its Items. The
        // cast matches the component type opened at sequence 0.
        builder.AddComponentReferenceCapture(6, value => _relationsList = (LoadableItemsUserRelations<UserFollow>)value);
        builder.CloseComponent();
    }
}
