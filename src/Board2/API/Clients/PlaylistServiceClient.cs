/*
 * Forwards playlist reads, edits and item changes to api/PlaylistService/{method}, with userId
 * sent as an explicit argument beside each request.
 */
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;

namespace Board2.API.Clients;

public class PlaylistServiceClient : ServiceClient<IPlaylistService>, IPlaylistService
{
    public PlaylistServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// A null userId is sent as JSON null, and an empty response body gives null.
    /// </summary>
    public Task<Playlist?> Get(int id, int? userId) => Call<Playlist?>(nameof(Get), id, userId);
    public Task<Playlist> Create(CreatePlaylistRequest request, int userId) => Call<Playlist>(nameof(Create), request, userId);
    public Task Update(UpdatePlaylistRequest request, int userId) => Call(nameof(Update), request, userId);
    public Task Delete(int id, int userId) => Call(nameof(Delete), id, userId);
    /// <summary>
    /// The four values travel in this order: postId, playlistId, userId, addToTop.
    /// </summary>
    public Task AddItem(int postId, int playlistId, int userId, bool addToTop) => Call(nameof(AddItem), postId, playlistId, userId, addToTop);
    public Task RemoveItem(RemovePlaylistItemRequest request, int userId) => Call(nameof(RemoveItem), request, userId);
    public Task<List<int>> IsPostIncluded(IsPostIncludedInPlaylistsRequest request) => Call<List<int>>(nameof(IsPostIncluded), request);
}
