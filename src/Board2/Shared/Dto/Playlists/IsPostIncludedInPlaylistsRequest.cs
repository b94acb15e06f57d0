namespace Board2.Shared.Dto.Playlists;

/// <summary>Which of these playlists hold the post.</summary>
public class IsPostIncludedInPlaylistsRequest
{
    public int PostId { get; set; }
    public List<int> PlaylistIds { get; set; } = new();
}
