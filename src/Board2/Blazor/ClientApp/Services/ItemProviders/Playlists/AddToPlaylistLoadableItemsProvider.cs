/*
 * Pages a user's playlists so one can be chosen for adding a post. For each page loaded, it asks
 * the playlist service which of those playlists already contain the post. The matching ids gather
 * in Included across all pages, which lets a caller mark each listed playlist as already holding
 * the post.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;

public class AddToPlaylistLoadableItemsProvider : LoadableItemsProviderBase<Playlist>
{
    private readonly IPlaylistService _service;
    private readonly IPlaylistSearchService _searchService;
    public HashSet<int> Included { get; } = new();
    
    private readonly int _userId;
    private readonly int _postId;

    public AddToPlaylistLoadableItemsProvider(IPlaylistService service, IPlaylistSearchService searchService, int userId, int postId) : base(LoadableItemsProviderConstants.USER_PLAYLISTS)
    {
        _service = service;
        _searchService = searchService;
        _userId = userId;
        _postId = postId;
    }


    protected override async Task<RangeResponse<Playlist>> Load(RangeRequest request)
    {
        var response = await _searchService.SearchForUser(new SearchPlaylistsRequest(request), _userId);

        // An empty page skips the inclusion query altogether.
        if (response.Items.Count > 0)
        {
            var included = await _service.IsPostIncluded(new IsPostIncludedInPlaylistsRequest
            {
                PostId = _postId,
                PlaylistIds = response.Items.Select(e => e.Id).ToList()
            });
            // This method only adds ids, and the base Reset does not clear Included, so entries
            // from earlier pages stay.
            foreach (var id in included)
            {
                Included.Add(id);
            }

        }

        return response;
    }
}
