namespace Board2.Shared.Interfaces;

public interface IUserFeedService
{
    /// <summary>Resets the count of new posts in the user's tag subscriptions.</summary>
    Task MarkSubscriptionsAsViewed(int userId);
}
