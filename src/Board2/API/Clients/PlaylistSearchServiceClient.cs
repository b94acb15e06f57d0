/*
 * Forwards the three playlist searches (site-wide, by user, by post) to
 * api/PlaylistSearchService/{method}, each returning a RangeResponse page of playlists.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Core.Models.Range;

namespace Board2.API.Clients;

public class PlaylistSearchServiceClient : ServiceClient<IPlaylistSearchService>, IPlaylistSearchService
{
    public PlaylistSearchServiceClient(HttpClient http) : base(http) { }

    public Task<RangeResponse<Playlist>> SearchRoot(SearchPlaylistsRequest request) => Call<RangeResponse<Playlist>>(nameof(SearchRoot), request);
    /// <summary>
    /// The search request goes first and the id second in the JSON array, so the order of these
    /// arguments must not change.
    /// </summary>
    public Task<RangeResponse<Playlist>> SearchForUser(SearchPlaylistsRequest request, int userId) => Call<RangeResponse<Playlist>>(nameof(SearchForUser), request, userId);
    public Task<RangeResponse<Playlist>> SearchForPost(SearchPlaylistsRequest request, int postId) => Call<RangeResponse<Playlist>>(nameof(SearchForPost), request, postId);
}
