/*
 * Pages the playlists that contain a given post, resolving the playlist search service from a new
 * DI scope on each page. The post id can be switched later. Switching it clears the loaded
 * playlists and reloads from the first page.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;

public class PostPlaylistLoadableItemsProvider : LoadableItemsProviderBase<Playlist>
{
    private readonly IServiceScopeFactory _factory;
    private int _postId;
    private readonly int? _userId;

    public PostPlaylistLoadableItemsProvider(IServiceScopeFactory factory, int postId, int? userId) : base(LoadableItemsProviderConstants.POST_PLAYLISTS)
    {
        _factory = factory;
        _postId = postId;
        _userId = userId;
    }


    /// <summary>
    /// An identical id returns without reloading, so repeated calls with the same post keep the
    /// list already loaded.
    /// </summary>
    public async Task SetPostId(int postId)
    {
        if (_postId == postId)
        {
            return;
        }

        _postId = postId;
        await Reset();
    }


    protected override async Task<RangeResponse<Playlist>> Load(RangeRequest request)
    {
        using var scope = _factory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IPlaylistSearchService>();
        return await service.SearchForPost(new SearchPlaylistsRequest(request), _postId);
    }
}
