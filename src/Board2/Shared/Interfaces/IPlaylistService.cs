using Board2.Shared.Dto.Playlists;
using Board2.Shared.Models.Playlists;

namespace Board2.Shared.Interfaces;

public interface IPlaylistService
{
    /// <summary>userId is the viewer, null for a guest.</summary>
    Task<Playlist?> Get(int id, int? userId);
    Task<Playlist> Create(CreatePlaylistRequest request, int userId);
    Task Update(UpdatePlaylistRequest request, int userId);
    Task Delete(int id, int userId);
    /// <summary>addToTop puts the post first in the playlist's order.</summary>
    Task AddItem(int postId, int playlistId, int userId, bool addToTop);
    Task RemoveItem(RemovePlaylistItemRequest request, int userId);
    /// <summary>The ids, among request.PlaylistIds, of the playlists holding the post.</summary>
    Task<List<int>> IsPostIncluded(IsPostIncludedInPlaylistsRequest request);
}
