/*
 * Root playlist listing. The sortable base wraps each page request with the current SortBy, and
 * this class only forwards it to the root search.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;

public class PlaylistLoadableItemsProvider : PlaylistSortableItemsProvider
{
    private readonly IPlaylistSearchService _service;

    public PlaylistLoadableItemsProvider(IPlaylistSearchService service)
    {
        _service = service;
    }


    protected override Task<RangeResponse<Playlist>> Load(SearchPlaylistsRequest request) => _service.SearchRoot(request);
}
