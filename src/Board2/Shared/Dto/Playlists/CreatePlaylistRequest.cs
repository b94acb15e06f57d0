using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto.Playlists;

/// <summary>A new playlist; PostId, when set, is its first post.</summary>
public class CreatePlaylistRequest
{
    [Required(ErrorMessage = "Required")]
    [MaxLength(100, ErrorMessage = "Maximum 100 characters")]
    public string Title { get; set; } = "";
    [MaxLength(1000, ErrorMessage = "Maximum 1000 characters")]
    public string? Description { get; set; }
    public bool IsPrivate { get; set; }
    public int? PostId { get; set; }
}
