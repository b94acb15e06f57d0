/*
 * Lists, opens and rewrites a user's saved searches. UpdateData replaces one search's data with a
 * SearchPostsRequest, and every call carries the owner's userId.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Models.Posts;

namespace Board2.Shared.Interfaces;

/// <summary>A user's saved post searches.</summary>
public interface IPostUserSearchesService
{
    Task<List<PostUserSearchShort>> GetShortShort(int userId);
    Task<PostUserSearch?> Get(int id, int userId);
    Task UpdateData(SearchPostsRequest data, int id, int userId);
}
