/*
 * Reads and updates a user's saved post searches through api/PostUserSearchesService/{method}.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;

namespace Board2.API.Clients;

public class PostUserSearchesServiceClient : ServiceClient<IPostUserSearchesService>, IPostUserSearchesService
{
    public PostUserSearchesServiceClient(HttpClient http) : base(http) { }

    public Task<List<PostUserSearchShort>> GetShortShort(int userId) => Call<List<PostUserSearchShort>>(nameof(GetShortShort), userId);
    public Task<PostUserSearch?> Get(int id, int userId) => Call<PostUserSearch?>(nameof(Get), id, userId);
    /// <summary>
    /// The search data comes first, then the saved search id, then the user id.
    /// </summary>
    public Task UpdateData(SearchPostsRequest data, int id, int userId) => Call(nameof(UpdateData), data, id, userId);
}
