/*
 * Lists hot posts of one PostHotType, fixed at construction, through the search service's hot
 * query, and encodes that type by its integer for navigation.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class HotPostProvider : PostProviderBase
{
    private readonly PostHotType _type;
    
    public HotPostProvider(IServiceScopeFactory factory, PostHotType type) : base(factory)
    {
        _type = type;
    }

    protected override int ProviderId => (int)PostProviderId.Hot;

    public override string HumanName => "Hot posts";
    
    protected override string GetNavData()
    {
        // The enum's numeric value as text, so the navigation data carries the type as a number.
        return ((int)_type).ToString();
    }

    public override Task<SearchPostsResponse?> Search(IPostSearchService service, SearchPostsRequest request)
    {
        return service.SearchHot(request, _type);
    }
}
