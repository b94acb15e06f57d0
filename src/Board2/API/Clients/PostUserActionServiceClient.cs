/*
 * Forwards a user's per-post like and bookmark actions and state reads to
 * api/PostUserActionService/{method}. Every call puts the post argument before userId.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.API.Clients;

public class PostUserActionServiceClient : ServiceClient<IPostUserActionService>, IPostUserActionService
{
    public PostUserActionServiceClient(HttpClient http) : base(http) { }

    public Task<UserActionsState> GetState(int postId, int userId) => Call<UserActionsState>(nameof(GetState), postId, userId);
    /// <summary>
    /// The id list goes as one nested JSON array in the first slot. The reply is read as a
    /// dictionary whose JSON object keys are the post ids as strings.
    /// </summary>
    public Task<Dictionary<int, UserActionsState>> GetStates(List<int> postIds, int userId) => Call<Dictionary<int, UserActionsState>>(nameof(GetStates), postIds, userId);
    public Task<UserActionsState> Like(int postId, int userId) => Call<UserActionsState>(nameof(Like), postId, userId);
    public Task Unlike(int postId, int userId) => Call(nameof(Unlike), postId, userId);
    public Task<UserActionsState> Bookmark(int postId, int userId) => Call<UserActionsState>(nameof(Bookmark), postId, userId);
    public Task<UserActionsState> UnBookmark(int postId, int userId) => Call<UserActionsState>(nameof(UnBookmark), postId, userId);
}
