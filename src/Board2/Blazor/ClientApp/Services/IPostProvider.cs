/*
 * Contract for a paged post source: it is initialised with a response, builds requests, loads
 * further pages and raises FilterChanged.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Models.Posts;

namespace Board2.Blazor.ClientApp.Services;

public interface IPostProvider
{
    public event Action FilterChanged;

    string GetPostLink(Post post);
    void Init(SearchPostsResponse response);
    SearchPostsRequest GetRequest();
    void Reset();

    bool CanLoadMore { get; }
    Task<SearchPostsResponse> LoadMore();
}
