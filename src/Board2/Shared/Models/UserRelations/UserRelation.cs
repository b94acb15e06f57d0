using Board2.Shared.Models.Playlists;

namespace Board2.Shared.Models.UserRelations;

/// <summary>A user's relation (follow, like) to a target: another user or a playlist.</summary>
public abstract class UserRelation
{
    public int UserId { get; set; }
    public int TargetId { get; set; }
    public User User { get; set; } = null!;
}

public abstract class UserRelation<TTarget> : UserRelation
{
    public TTarget Target { get; set; } = default!;
}

/// <summary>A user follows another user.</summary>
public class UserFollow : UserRelation<User>;

public class PlaylistFollow : UserRelation<Playlist>;

public class PlaylistLike : UserRelation<Playlist>;
