namespace Board2.Shared.Models.Posts;

/// <summary>What the signed-in user did to a post.</summary>
public class UserActionsState
{
    public bool IsLiked { get; set; }
    public bool IsBookmarked { get; set; }

    /// <summary>A new state with nothing done; new each time, as callers change it.</summary>
    public static UserActionsState Empty => new();
}
