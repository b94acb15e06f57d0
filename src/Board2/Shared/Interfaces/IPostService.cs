/*
 * Fetches one post by id and sets its PostStatus.
 */
using Board2.Shared.Models.Posts;

namespace Board2.Shared.Interfaces;

public interface IPostService
{
    Task<Post?> Get(int id);
    Task ChangeStatus(int postId, PostStatus status);
}
