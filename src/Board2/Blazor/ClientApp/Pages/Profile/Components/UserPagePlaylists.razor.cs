/*
 * Lists a user's playlists. On initialization it builds a UserPlaylistLoadableItemsProvider from
 * the injected playlist search service and UserId. It then renders a PlaylistsGrid with that
 * provider, link selection mode, load-on-scroll, and a NoContent fragment holding fixed markup.
 */
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;
using Board2.Blazor.ClientApp.Shared.Components.Playlists;
using Board2.Shared.Models.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Common.Auth.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserPagePlaylists : ComponentBase
{
    [Parameter, EditorRequired] public int UserId { get; set; }
    [Inject] public required IPlaylistSearchService PlaylistSearchService { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }
    private ILoadableItemsProvider<Playlist> Provider { get; set; } = null!;

    protected override void OnInitialized()
    {
        // The provider is built once from the UserId present at initialization. Later parameter
        // changes do not recreate it.
        Provider = new UserPlaylistLoadableItemsProvider(PlaylistSearchService, UserId);
        base.OnInitialized();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Provider != null)
        {
            builder.OpenComponent<PlaylistsGrid>(0);
            builder.AddAttribute(1, "SelectionMode", PlaylistsGrid.PlaylistsGridSelectionMode.Link);
            builder.AddAttribute(2, "Provider", Provider);
            builder.AddAttribute(3, "LoadOnScroll", true);
            // The fragment has its own builder, so its sequence number 5 is local to it and does
            // not clash with the outer attribute sequences.
            builder.AddAttribute(4, "NoContent", (RenderFragment)(noContentBuilder =>
            {
                noContentBuilder.AddMarkupContent(5, "<div class=\"center-container\" style=\"height: 150px\"><span class=\"b-text-secondary\">There is no playlists</span></div>");
            }));
            builder.CloseComponent();
        }
    }
}
