/*
 * Reads and changes a user's tag subscriptions through api/TagSubscriptionService/{method}, with
 * tagId before userId in each per-tag call.
 */
using Board2.Shared.Dto.Tags;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Tags;

namespace Board2.API.Clients;

public class TagSubscriptionServiceClient : ServiceClient<ITagSubscriptionService>, ITagSubscriptionService
{
    public TagSubscriptionServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// An empty body yields null here despite the non-null return type.
    /// </summary>
    public Task<TagSubscriptionStateDto> GetState(int tagId, int userId) => Call<TagSubscriptionStateDto>(nameof(GetState), tagId, userId);
    public Task<TagSubscribeResult> Subscribe(int tagId, int userId) => Call<TagSubscribeResult>(nameof(Subscribe), tagId, userId);
    public Task Unsubscribe(int tagId, int userId) => Call(nameof(Unsubscribe), tagId, userId);
    public Task<List<Tag>> GetActiveSubscriptions(int userId) => Call<List<Tag>>(nameof(GetActiveSubscriptions), userId);
    public Task<List<TagSubscription>> GetAll(int userId) => Call<List<TagSubscription>>(nameof(GetAll), userId);
}
