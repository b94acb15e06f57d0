/*
 * Asks api/PostSuggestionsService/Get for the posts suggested for one post id, returned as a list.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.API.Clients;

public class PostSuggestionsServiceClient : ServiceClient<IPostSuggestionsService>, IPostSuggestionsService
{
    public PostSuggestionsServiceClient(HttpClient http) : base(http) { }

    public Task<List<Post>> Get(int postId) => Call<List<Post>>(nameof(Get), postId);
}
