/*
 * Fetches one post or changes its status through api/PostService/{method}. An empty body from Get
 * gives null.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.API.Clients;

public class PostServiceClient : ServiceClient<IPostService>, IPostService
{
    public PostServiceClient(HttpClient http) : base(http) { }

    public Task<Post?> Get(int id) => Call<Post?>(nameof(Get), id);
    public Task ChangeStatus(int postId, PostStatus status) => Call(nameof(ChangeStatus), postId, status);
}
