/*
 * Shows the posts of one playlist in a searchable post grid. On initialization it builds a
 * PlaylistPostProvider from the scope factory, the playlist id and the current user's id, which is
 * null for guests. The render then hands that provider to PostGridWithSearch with layout switching
 * turned on.
 */
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Board2.Shared.Common.Auth.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Board2.Blazor.ClientApp.Pages.Moderation;
using Board2.Shared.Dto.Moderation;
using Board2.Shared.Interfaces;
using Board2.Shared.Dto.Posts;
using Renrorix.Blazor.UI.Controls.Enums;

namespace Board2.Blazor.ClientApp.Pages.Playlists.Components;

public class PlaylistPosts : ComponentBase
{
    [Parameter][EditorRequired] public int PlaylistId { get; set; }
    [Inject] public IServiceScopeFactory ServiceScopeFactory { get; set; } = null!;
    [Inject] public IUserStateService UserStateService { get; set; } = null!;

    public PlaylistPostProvider? PostProvider { get; set; } = null!;

    protected override void OnInitialized()
    {
        var user = UserStateService.GetUser();
        // Built only once per component instance, so a later change of PlaylistId does not rebuild
        // the provider.
        PostProvider = new PlaylistPostProvider(ServiceScopeFactory, PlaylistId, user?.Id);
        
        base.OnInitialized();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The provider is assigned in OnInitialized; this skips rendering only while it is still
        // null.
        if (PostProvider == null)
            return;

        builder.OpenComponent<PostGridWithSearch>(0);
        builder.AddAttribute(1, "Id", "playlist");
        builder.AddAttribute(2, "EnableLayoutSwitch", true);
        builder.AddAttribute(3, "PostProvider", (PostProviderBase)PostProvider);
        builder.CloseComponent();
    }
}
