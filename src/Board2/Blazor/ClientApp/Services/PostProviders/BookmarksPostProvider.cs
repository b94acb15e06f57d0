/*
 * Lists one user's bookmarked posts. The user id is fixed at construction and used both as
 * navigation data and in the bookmark search.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class BookmarksPostProvider : PostProviderBase
{
    private readonly int _userId;
    protected override int ProviderId => (int)PostProviderId.Bookmarks;

    public override string HumanName => "Bookmarks";
    
    public BookmarksPostProvider(IServiceScopeFactory factory, int userId) : base(factory)
    {
        _userId = userId;
    }

    protected override string GetNavData()
    {
        // The user id as decimal text, so user 42 gives "42".
        return _userId.ToString();
    }

    public override Task<SearchPostsResponse?> Search(IPostSearchService service, SearchPostsRequest request)
    {
        return service.SearchBookmarks(request, _userId);
    }
}
