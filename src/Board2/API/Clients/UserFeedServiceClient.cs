using Board2.Shared.Interfaces;

namespace Board2.API.Clients;

public class UserFeedServiceClient(HttpClient http) : ServiceClient<IUserFeedService>(http), IUserFeedService
{
    public Task MarkSubscriptionsAsViewed(int userId) => Call(nameof(MarkSubscriptionsAsViewed), userId);
}
