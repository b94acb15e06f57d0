/*
 * Adds sorting to playlist paging. The base Load overload wraps each page request in a
 * SearchPlaylistsRequest that carries the current SortBy. It then calls the abstract overload,
 * which subclasses implement to run their search.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Enums;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;

public abstract class PlaylistSortableItemsProvider : LoadableItemsProviderBase<Playlist>
{
    public PlaylistSortBy SortBy { get; set; }


    protected PlaylistSortableItemsProvider() : base(LoadableItemsProviderConstants.PLAYLISTS)
    {
        
    }

    protected abstract Task<RangeResponse<Playlist>> Load(SearchPlaylistsRequest request);


    protected override Task<RangeResponse<Playlist>> Load(RangeRequest request) => Load(new SearchPlaylistsRequest(request)
    {
        SortBy = SortBy
    });
}
