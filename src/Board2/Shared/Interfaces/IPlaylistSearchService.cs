/*
 * Pages of playlists in the request's order, across the site, of one user, or holding one post.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.Shared.Interfaces;

public interface IPlaylistSearchService
{
    /// <summary>
    /// All three take the same SearchPlaylistsRequest; the scope comes from the extra id.
    /// </summary>
    Task<RangeResponse<Playlist>> SearchRoot(SearchPlaylistsRequest request);
    Task<RangeResponse<Playlist>> SearchForUser(SearchPlaylistsRequest request, int userId);
    Task<RangeResponse<Playlist>> SearchForPost(SearchPlaylistsRequest request, int postId);
}
