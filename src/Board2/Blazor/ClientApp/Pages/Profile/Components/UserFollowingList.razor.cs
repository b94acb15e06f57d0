/*
 * Shows the users that the user given by UserId follows. It wraps a
 * LoadableItemsUserRelations<UserFollow> set to ByUser, whose child content draws one
 * UserShortInfo per item read back from the captured list instance.
 */
using Board2.Shared.Models;
using Board2.Shared.Models.UserRelations;
using Board2.Blazor.ClientApp.Models.Enums;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Users;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserFollowingList : ComponentBase
{
    [Parameter, EditorRequired] public int UserId { get; set; }
    
    private LoadableItemsUserRelations<UserFollow>? _relationsList;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LoadableItemsUserRelations<UserFollow>>(0);
        builder.AddAttribute(1, "Type", UserRelationLoadableItemsProviderType.ByUser);
        builder.AddAttribute(2, "Id", UserId);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(childBuilder =>
        {
            // The field is null until the reference capture at 75 has run, so the body stays empty
            // until the list renders again.
            if (_relationsList != null)
            {
                foreach (var follow in _relationsList.Items)
                {
                    childBuilder.OpenComponent<UserShortInfo>(4);
                    // With ByUser, the followed user is the relation's Target.
                    childBuilder.AddAttribute(5, "User", follow.Target);
                    childBuilder.CloseComponent();
                }
            }
        }));
        builder.AddComponentReferenceCapture(6, value => _relationsList = (LoadableItemsUserRelations<UserFollow>)value);
        builder.CloseComponent();
    }
}
