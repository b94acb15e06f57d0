using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto.Playlists;

/// <summary>A new playlist; PostId, when set, is its first post.</summary>
public class CreatePlaylistRequest
{
    [Required(ErrorMessage = "Required")]
    public string Title { get; set; } = "";
    public string? Description { get; set; }
    public bool IsPrivate { get; set; }
    public int? PostId { get; set; }
}
