/*
 * Lists the playlists a user follows. A UserFollowingPlaylists provider is built from the scope
 * factory and UserId at initialization and handed to a PlaylistsGrid in link mode with
 * load-on-scroll.
 */
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;
using Board2.Blazor.ClientApp.Shared.Components.Playlists;
using Board2.Shared.Models.Playlists;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserPlaylistsFollowing : ComponentBase
{
    private ILoadableItemsProvider<Playlist> Provider { get; set; } = null!;
    
    [Parameter, EditorRequired] public int UserId { get; set; }
    [Inject] public IServiceScopeFactory ServiceScopeFactory { get; set; } = null!;

    protected override void OnInitialized()
    {
        // The provider is built once. A later change to UserId alone does not rebuild it.
        Provider = new UserFollowingPlaylists(ServiceScopeFactory, UserId);
        base.OnInitialized();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Provider != null)
        {
            // Unlike UserPagePlaylists, no NoContent fragment is passed here.
            builder.OpenComponent<PlaylistsGrid>(0);
            builder.AddAttribute(1, "SelectionMode", PlaylistsGrid.PlaylistsGridSelectionMode.Link);
            builder.AddAttribute(2, "Provider", Provider);
            builder.AddAttribute(3, "LoadOnScroll", true);
            builder.CloseComponent();
        }
    }
}
