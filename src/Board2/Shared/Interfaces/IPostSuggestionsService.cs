/*
 * Gives a list of posts suggested for the post with postId.
 */
using Board2.Shared.Models.Posts;

namespace Board2.Shared.Interfaces;

public interface IPostSuggestionsService
{
    Task<List<Post>> Get(int postId);
}
