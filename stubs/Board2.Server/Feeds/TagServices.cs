// Stand-in for the Board2 back end: tags, tag subscriptions and the admins' tag groups.
using Board2.Shared.Dto.Tags;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Tags;

namespace Board2.Server.Feeds;

/// <summary>Tags come with Count, the number of published posts carrying them.</summary>
public class TagService(Store store, Session session) : ITagService
{
    private const int ListSize = 20, RelatedSize = 50;

    public Task<Tag?> Get(string value) => Read(counts => Feed.FindTag(store, value) is { } tag ? Feed.Copy(tag, counts) : null);

    /// <summary>The known tags of these values, in the order asked.</summary>
    public Task<List<Tag>> Get(string[] values) => Read(counts =>
        values.Select(e => Feed.FindTag(store, e)).OfType<Tag>().Distinct().Select(e => Feed.Copy(e, counts)).ToList());

    /// <summary>Tags containing the text, those starting with it first, then the most used.</summary>
    public Task<List<Tag>> Search(string? text) => Read(counts =>
    {
        var value = text?.FormatTagFromUrl() ?? "";
        return value.Length == 0 ? [] : store.Tags
            .Where(e => e.Value.Contains(value, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(e => e.Value.StartsWith(value, StringComparison.OrdinalIgnoreCase))
            .ThenByDescending(e => counts.GetValueOrDefault(e.Id)).ThenBy(e => e.Value)
            .Take(ListSize).Select(e => Feed.Copy(e, counts)).ToList();
    });

    /// <summary>The most used tags.</summary>
    public Task<List<Tag>> GetInitialTags() => Read(counts => store.Tags
        .OrderByDescending(e => counts.GetValueOrDefault(e.Id)).ThenBy(e => e.Value)
        .Take(ListSize).Select(e => Feed.Copy(e, counts)).ToList());

    /// <summary>The tags most often on the same published posts, grouped by type name (TagType.ToStringFast).</summary>
    public Task<GetRelatedTagsResponse?> GetRelatedTags(string value) => Read(counts =>
    {
        if (Feed.FindTag(store, value) is not { } tag)
            return null;
        var related = store.Posts.Where(e => Feed.IsPublished(e) && e.Tags?.Any(t => t.Id == tag.Id) == true)
            .SelectMany(e => e.Tags!).Where(e => e.Id != tag.Id).GroupBy(e => e.Id)
            .OrderByDescending(e => e.Count()).Take(RelatedSize)
            .Select(e => Feed.Copy(store.Tags.FirstOrDefault(t => t.Id == e.Key) ?? e.First(), counts));
        var response = new GetRelatedTagsResponse();
        foreach (var group in related.GroupBy(e => (e.Type ?? TagType.None).ToStringFast()))
            response[group.Key] = group.ToList();
        return response;
    });

    /// <summary>A custom tag; an existing one of the value is returned, a prohibited one refused.</summary>
    public Task<Tag> Create(CreateTagRequest request, int userId)
    {
        session.RequireSelf(userId);
        var value = request.Value.FormatTagFromUrl();
        if (value.Length == 0)
            throw Session.Refuse("Enter the tag");
        return Read(counts =>
        {
            var tag = Feed.FindTag(store, value);
            if (tag is not null && store.TagGroups.GetValueOrDefault("prohibited")?.Contains(tag.Id) == true)
                throw Session.Refuse("This tag is prohibited");
            if (tag is null)
                store.Tags.Add(tag = new Tag { Id = store.NextId(), Value = value, Type = request.Type });
            return Feed.Copy(tag, counts);
        });
    }

    /// <summary>An admin sets the tag's type and the user it names.</summary>
    public Task Change(ChangeTagRequest request)
    {
        session.RequireAdmin();
        lock (store.Lock)
        {
            var tag = store.Tags.FirstOrDefault(e => e.Id == request.TagId) ?? throw Session.Refuse("Tag not found");
            if (request.UserId is { } userId && store.FindAccount(userId) is null)
                throw Session.Refuse("User not found");
            tag.Type = request.Type;
            tag.UserId = request.UserId;
        }
        return Task.CompletedTask;
    }

    private Task<T> Read<T>(Func<Dictionary<int, int>, T> read)
    {
        lock (store.Lock)
            return Task.FromResult(read(Feed.TagCounts(store)));
    }
}

/// <summary>Subscriptions to tags' posts; a user holds up to Limit of them, all active.</summary>
public class TagSubscriptionService(Store store, Session session) : ITagSubscriptionService
{
    public const int Limit = 100;

    public Task<TagSubscriptionStateDto> GetState(int tagId, int userId) => Run(userId, () => State(tagId, userId));

    public Task<TagSubscribeResult> Subscribe(int tagId, int userId) => Run(userId, () =>
    {
        var tag = store.Tags.FirstOrDefault(e => e.Id == tagId) ?? throw Session.Refuse("Tag not found");
        var own = store.TagSubscriptions.Where(e => e.UserId == userId).ToList();
        if (own.All(e => e.TagId != tagId))
        {
            if (own.Count >= Limit)
                return new TagSubscribeResult { Type = TagSubscribeResultType.LimitReached, State = State(tagId, userId) };
            store.TagSubscriptions.Add(new TagSubscription { UserId = userId, TagId = tagId, Tag = tag });
        }
        return new TagSubscribeResult { Type = TagSubscribeResultType.Success, State = State(tagId, userId) };
    });

    public Task Unsubscribe(int tagId, int userId)
    {
        Run(userId, () => store.TagSubscriptions.RemoveAll(e => e.UserId == userId && e.TagId == tagId));
        return Task.CompletedTask;
    }

    public Task<List<Tag>> GetActiveSubscriptions(int userId) => Run(userId, () =>
    {
        var counts = Feed.TagCounts(store);
        return store.TagSubscriptions.Where(e => e.UserId == userId).Select(e => Feed.Copy(e.Tag, counts)).ToList();
    });

    public Task<List<TagSubscription>> GetAll(int userId) => Run(userId, () =>
    {
        var counts = Feed.TagCounts(store);
        return store.TagSubscriptions.Where(e => e.UserId == userId)
            .Select(e => new TagSubscription { UserId = userId, TagId = e.TagId, Tag = Feed.Copy(e.Tag, counts) }).ToList();
    });

    private TagSubscriptionStateDto State(int tagId, int userId) =>
        store.TagSubscriptions.FirstOrDefault(e => e.UserId == userId && e.TagId == tagId) is { } subscription
            ? new TagSubscriptionStateDto { IsSubscribed = true, IsSubscriptionActive = true }
            : TagSubscriptionStateDto.Empty;

    private Task<T> Run<T>(int userId, Func<T> action)
    {
        session.RequireSelf(userId);
        lock (store.Lock)
            return Task.FromResult(action());
    }
}

/// <summary>Named tag lists (e.g. "blacklist-default", "prohibited"): anyone reads them, admins save them.</summary>
public class TagGroupService(Store store, Session session) : ITagGroupService
{
    public Task<List<Tag>> GetTags(string groupId)
    {
        lock (store.Lock)
        {
            var counts = Feed.TagCounts(store);
            return Task.FromResult((store.TagGroups.GetValueOrDefault(groupId) ?? [])
                .Select(id => store.Tags.FirstOrDefault(e => e.Id == id)).OfType<Tag>().Select(e => Feed.Copy(e, counts)).ToList());
        }
    }

    public Task Save(string groupId, List<int> tagIds)
    {
        session.RequireAdmin();
        lock (store.Lock)
            store.TagGroups[groupId] = tagIds.Distinct().Where(id => store.Tags.Any(e => e.Id == id)).ToList();
        return Task.CompletedTask;
    }
}
