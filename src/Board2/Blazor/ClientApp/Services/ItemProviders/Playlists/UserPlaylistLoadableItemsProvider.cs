/*
 * Pages one user's playlists with the sortable base's SortBy applied. Each built request goes to
 * the user-scoped playlist search with the id fixed at construction.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;

public class UserPlaylistLoadableItemsProvider : PlaylistSortableItemsProvider
{
    private readonly IPlaylistSearchService _service;
    private readonly int _userId;

    public UserPlaylistLoadableItemsProvider(IPlaylistSearchService service, int userId)
    {
        _service = service;
        _userId = userId;
    }


    protected override Task<RangeResponse<Playlist>> Load(SearchPlaylistsRequest request) => _service.SearchForUser(request, _userId);
}
