/*
 * Keeps a user's likes and bookmarks on posts. Every change except Unlike returns the user's
 * action state for the post afterwards.
 */
using Board2.Shared.Models.Posts;

namespace Board2.Shared.Interfaces;

public interface IPostUserActionService
{
    Task<UserActionsState> GetState(int postId, int userId);
    /// <summary>
    /// Batch form of GetState, keyed by post id.
    /// </summary>
    Task<Dictionary<int, UserActionsState>> GetStates(List<int> postIds, int userId);
    Task<UserActionsState> Like(int postId, int userId);
    Task Unlike(int postId, int userId);
    Task<UserActionsState> Bookmark(int postId, int userId);
    Task<UserActionsState> UnBookmark(int postId, int userId);
}
