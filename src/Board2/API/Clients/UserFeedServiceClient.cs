/*
 * Marks a user's subscriptions as viewed with a single POST to
 * api/UserFeedService/MarkSubscriptionsAsViewed.
 */
using Board2.Shared.Interfaces;

namespace Board2.API.Clients;

public class UserFeedServiceClient : ServiceClient<IUserFeedService>, IUserFeedService
{
    public UserFeedServiceClient(HttpClient http) : base(http) { }

    public Task MarkSubscriptionsAsViewed(int userId) => Call(nameof(MarkSubscriptionsAsViewed), userId);
}
