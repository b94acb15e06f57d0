/*
 * A page request for playlists in one PlaylistSortBy order, passed to IPlaylistSearchService.
 */
using Board2.Shared.Enums;
using Core.Models.Range;

namespace Board2.Shared.Dto.Playlists;

/// <summary>A page of playlists in one order.</summary>
public class SearchPlaylistsRequest : RangeRequest
{
    public PlaylistSortBy SortBy { get; set; }

    public SearchPlaylistsRequest() { }

    /// <summary>
    /// Copies only the cursor and page size, so SortBy stays LastUpdated, the enum's zero value.
    /// </summary>
    public SearchPlaylistsRequest(RangeRequest range)
    {
        Cursor = range.Cursor;
        Take = range.Take;
    }
}
