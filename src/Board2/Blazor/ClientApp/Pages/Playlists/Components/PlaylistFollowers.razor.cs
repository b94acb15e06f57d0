/*
 * Renders the followers of one playlist as a list of user cards. It hosts a generic relation list
 * that looks up relations by target using the playlist id, and keeps a reference to that list. Its
 * child content reads the list's loaded Items and emits one UserShortInfo per follow.
 */
using Board2.Blazor.ClientApp.Models.Enums;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Users;
using Board2.Shared.Models.UserRelations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Playlists.Components
{
    public class PlaylistFollowers : ComponentBase
    {
        [Parameter, EditorRequired] public int PlaylistId { get; set; }

        private LoadableItemsUserRelations<PlaylistFollow>? _relationsList;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LoadableItemsUserRelations<PlaylistFollow>>(0);
            builder.AddAttribute(1, "Type", UserRelationLoadableItemsProviderType.ByTarget);
            builder.AddAttribute(2, "Id", PlaylistId);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // Null until the reference capture below has stored the list; no cards are drawn
                // then.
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
            // Stores the rendered list instance so the child content above can read its Items.
            builder.AddComponentReferenceCapture(6, value => _relationsList = (LoadableItemsUserRelations<PlaylistFollow>)value);
            builder.CloseComponent();
        }
    }
}
