using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.API.Clients;

public class PostServiceClient(HttpClient http) : ServiceClient<IPostService>(http), IPostService
{
    public Task<Post?> Get(int id) => Call<Post?>(nameof(Get), id);
    public Task ChangeStatus(int postId, PostStatus status) => Call(nameof(ChangeStatus), postId, status);
}
