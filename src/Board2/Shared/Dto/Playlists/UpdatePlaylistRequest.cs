/*
 * New title, description and privacy for the playlist whose Id is given; IPlaylistService.Update
 * takes it along with the acting user.
 */
namespace Board2.Shared.Dto.Playlists;

public class UpdatePlaylistRequest
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string? Description { get; set; }
    public bool IsPrivate { get; set; }
}
