/*
 * Serves an in-memory list of posts through the post-provider interface, handing them out thirty
 * at a time by a skip offset. SetPosts replaces the list contents, rewinds the offset and raises
 * FilterChanged. Reset only rewinds the offset. Both Init overloads do nothing, and GetRequest
 * returns null.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Models.Posts;
using System.Linq;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class PreparedPostProvider : IPostProvider
{
    private readonly List<Post> _posts;

    public event Action? FilterChanged;


    const int TAKE = 30;
    private int _skip;

    public PreparedPostProvider(List<Post> posts)
    {
        _posts = posts;
    }


    public void SetPosts(List<Post> posts)
    {
        _posts.Clear();
        _posts.AddRange(posts);

        _skip = 0;
        CanLoadMore = true;

        FilterChanged?.Invoke();
    }

    #region IPostProvider
    public bool CanLoadMore { get; set; } = true;

    public void Init(List<Post>? posts)
    {
        
    }

    public string GetPostLink(Post post)
    {
        return $"/post/{post.Id}";
    }

    public void Init(SearchPostsResponse? response)
    {
    }

    public SearchPostsRequest? GetRequest()
    {
        return null;
    }

    public void Reset()
    {
        _skip = 0;
        CanLoadMore = true;
    }

    public Task<SearchPostsResponse?> LoadMore()
    {
        var result = _posts.Skip(_skip).Take(TAKE).ToList();

        // A full page keeps CanLoadMore true. For example, 60 posts give pages of 30 and 30, then
        // an empty page that sets it to false.
        _skip += TAKE;
        CanLoadMore = result.Count == TAKE;

        return Task.FromResult<SearchPostsResponse?>(new SearchPostsResponse()
        {
            Items = result
        });
    }
    #endregion
}
