/*
 * Lists the items of one playlist. Its id is fixed at construction, serves as navigation data and
 * scopes the playlist search.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class PlaylistPostProvider : PostProviderBase
{
    private readonly int _playlistId;
    private readonly int? _requesterId;
    protected override int ProviderId => (int)PostProviderId.Playlist;

    public override string HumanName => "Playlist";
    
    public PlaylistPostProvider(IServiceScopeFactory factory, int playlistId, int? requesterId) : base(factory)
    {
        _playlistId = playlistId;
        _requesterId = requesterId;
    }

    protected override string GetNavData()
    {
        // Only the playlist id is encoded, so playlist 15 gives "15".
        return _playlistId.ToString();
    }

    public override Task<SearchPostsResponse?> Search(IPostSearchService service, SearchPostsRequest request)
    {
        // The request passes through as given, and the playlist id selects which items are
        // searched.
        return service.SearchPlaylistItem(request, _playlistId);
    }
}
