/*
 * Feeds posts from the current user's tag subscriptions. The shared base builds the paged request,
 * and Search forwards it with the user id fixed at construction. GetNavData returns null, so post
 * links carry no d part.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class SubscriptionsPostProvider : PostProviderBase
{
    private readonly int _currentUserId;
    protected override int ProviderId => (int)PostProviderId.Subscriptions;
    public override string HumanName => "Subscriptions";

    public SubscriptionsPostProvider(IServiceScopeFactory factory, int currentUserId) : base(factory)
    {
        _currentUserId = currentUserId;
    }


    protected override string? GetNavData() => null;


    public override Task<SearchPostsResponse> Search(IPostSearchService service, SearchPostsRequest request)
    {
        return service.SearchTagSubscriptions(request, _currentUserId);
    }
}
