/*
 * Subscribes users to tags and reports each subscription's state. Subscribe can answer
 * LimitReached and add nothing. Active subscriptions are those that bring posts.
 */
using Board2.Shared.Dto.Tags;
using Board2.Shared.Models.Tags;

namespace Board2.Shared.Interfaces;

public interface ITagSubscriptionService
{
    Task<TagSubscriptionStateDto> GetState(int tagId, int userId);
    Task<TagSubscribeResult> Subscribe(int tagId, int userId);
    Task Unsubscribe(int tagId, int userId);
    /// <summary>The tags the user gets posts of now.</summary>
    Task<List<Tag>> GetActiveSubscriptions(int userId);
    Task<List<TagSubscription>> GetAll(int userId);
}
