using Core.Enums;
using Core.Models.Auth;

namespace Board2.Shared.Models;

/// <summary>A user account as the client shows it; Id comes from UserShort.</summary>
public class User : UserShort
{
    public string UserName { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public UserRole Role { get; set; }
    /// <summary>When the avatar was last uploaded; null while the user has none.</summary>
    public DateTime? AvatarModifyDate { get; set; }
    /// <summary>Marks an admin set on the account (Artist, Premium1, Private, Deleted).</summary>
    public UserAttribute[]? Attributes { get; set; }
    public UserData? Data { get; set; }
}

/// <summary>A user's profile: description, links, background and counters.</summary>
public class UserData
{
    public string? Description { get; set; }
    public string[]? Urls { get; set; }
    /// <summary>When the profile background was last uploaded; null while there is none.</summary>
    public DateTime? ProfileImageDate { get; set; }
    public int Followers { get; set; }
    public int Following { get; set; }
    public int FollowingPlaylists { get; set; }
    public int PostsUploaded { get; set; }
    public int Likes { get; set; }
    /// <summary>All the user's playlists; PublicPlaylists counts only those others may see.</summary>
    public int Playlists { get; set; }
    public int PublicPlaylists { get; set; }
}
