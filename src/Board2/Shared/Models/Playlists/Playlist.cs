using Board2.Shared.Models.Posts;

namespace Board2.Shared.Models.Playlists;

/// <summary>A user's list of posts.</summary>
public class Playlist
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string? Description { get; set; }
    /// <summary>Only the owner and admins may see a private playlist.</summary>
    public bool IsPrivate { get; set; }
    public int UserId { get; set; }
    public User User { get; set; } = null!;
    /// <summary>Counts of posts, likes, comments and followers.</summary>
    public int Items { get; set; }
    public int Likes { get; set; }
    public int Comments { get; set; }
    public int Followers { get; set; }
    /// <summary>The post added last, whose preview stands for the playlist; null when empty.</summary>
    public Post? LastPost { get; set; }
    public DateTime Updated { get; set; }
}
