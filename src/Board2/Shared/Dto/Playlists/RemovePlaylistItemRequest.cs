/*
 * Names the post to take out of which playlist, for IPlaylistService.RemoveItem.
 */
namespace Board2.Shared.Dto.Playlists;

public class RemovePlaylistItemRequest
{
    public int PlaylistId { get; set; }
    public int PostId { get; set; }
}
