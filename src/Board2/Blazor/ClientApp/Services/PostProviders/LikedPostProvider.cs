/*
 * Lists the posts one user liked. The user id, set once at construction, goes into both the
 * navigation data and the liked-posts search.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class LikedPostProvider : PostProviderBase
{
    private readonly int _userId;
    protected override int ProviderId => (int)PostProviderId.Likes;

    public override string HumanName => "Bookmarks";
    
    public LikedPostProvider(IServiceScopeFactory factory, int userId) : base(factory)
    {
        _userId = userId;
    }

    protected override string GetNavData()
    {
        return _userId.ToString();
    }

    public override Task<SearchPostsResponse?> Search(IPostSearchService service, SearchPostsRequest request)
    {
        // The request passes through unchanged, and only the user id is added to the call.
        return service.SearchLiked(request, _userId);
    }
}
