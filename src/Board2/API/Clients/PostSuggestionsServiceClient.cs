using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.API.Clients;

public class PostSuggestionsServiceClient(HttpClient http) : ServiceClient<IPostSuggestionsService>(http), IPostSuggestionsService
{
    public Task<List<Post>> Get(int postId) => Call<List<Post>>(nameof(Get), postId);
}
