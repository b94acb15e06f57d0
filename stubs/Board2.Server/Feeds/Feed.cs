// Stand-in for the Board2 back end: what every post feed shares (filter, order, page, copies).
using Board2.Shared.Common.Enums;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;
using Core.Exceptions;
using Core.Models.Auth;

namespace Board2.Server.Feeds;

internal static class Feed
{
    public const string DefaultBlacklist = "blacklist-default";


    public static bool IsAdmin(Account? account) => account?.User.Role == UserRole.Admin;

    /// <summary>Published: listed in feeds and open to everyone.</summary>
    public static bool IsPublished(Post post) => (post.Status & PostStatus.Ready) != 0;

    public static Post FindPost(Store store, int id) => store.Posts.FirstOrDefault(e => e.Id == id) ?? throw Session.Refuse("Post not found");

    /// <summary>The tag with this value as an address gives it, ignoring case.</summary>
    public static Tag? FindTag(Store store, string value)
    {
        value = value.FormatTagFromUrl();
        return store.Tags.FirstOrDefault(e => string.Equals(e.Value, value, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The posts the search admits, in the order given.</summary>
    public static IEnumerable<Post> Filter(Store store, Account? caller, SearchPostsRequest request, IEnumerable<Post> posts)
    {
        // Only admins may list posts that are not published; a status matches by any of its flags.
        var status = IsAdmin(caller) ? request.Status ?? PostStatus.Ready : PostStatus.Ready;
        var include = Values(request.IncludeTags);
        var exclude = Values(request.ExcludeTags);
        var blocked = Blocked(store, caller, request.BlacklistType);
        DateTime? from = request.PostedFromDays is { } days ? DateTime.UtcNow.AddDays(-days) : null;
        return posts.Where(p => (p.Status & status) != 0
            && (request.Type is null || p.Type == request.Type)
            && (request.UploaderId is null || p.Uploader?.Id == request.UploaderId)
            && (from is null || (p.Posted ?? p.Created) >= from)
            && include.All(v => p.Tags?.Any(t => string.Equals(t.Value, v, StringComparison.OrdinalIgnoreCase)) == true)
            && p.Tags?.Any(t => exclude.Contains(t.Value)
                // The tags a search asks for are not hidden by the blacklist.
                || blocked.Contains(t.Id) && !include.Contains(t.Value)) != true);
    }

    private static HashSet<string> Values(List<string>? tags) =>
        (tags ?? []).Select(e => e.FormatTagFromUrl()).Where(e => e.Length > 0).ToHashSet(StringComparer.OrdinalIgnoreCase);

    /// <summary>The tag ids the blacklist type hides from this caller (see BlacklistType).</summary>
    public static HashSet<int> Blocked(Store store, Account? caller, BlacklistType type)
    {
        var own = caller is not null ? store.Blacklists.GetValueOrDefault(caller.User.Id) ?? [] : [];
        var system = store.TagGroups.GetValueOrDefault(DefaultBlacklist) ?? [];
        return (type switch
        {
            BlacklistType.Replace => own.Count > 0 ? own : system,
            BlacklistType.System => system,
            BlacklistType.User => own,
            _ => []
        }).ToHashSet();
    }

    /// <summary>Newest, most liked or most viewed first (or last, when ascending).</summary>
    public static IEnumerable<Post> Sort(IEnumerable<Post> posts, SearchPostsRequest request)
    {
        Func<Post, long> key = request.SortBy switch
        {
            PostSortBy.TopRated => e => e.Likes,
            PostSortBy.MostViewed => e => e.Views,
            _ => e => (e.Posted ?? e.Created).Ticks
        };
        return request.SortOrder == SortOrder.Ascending
            ? posts.OrderBy(key).ThenBy(e => e.Id)
            : posts.OrderByDescending(key).ThenByDescending(e => e.Id);
    }

    /// <summary>A list in its own order (newest entry first): kept for Latest, else sorted as asked.</summary>
    public static IEnumerable<Post> SortListed(IEnumerable<Post> posts, SearchPostsRequest request) =>
        request.SortBy != PostSortBy.Latest ? Sort(posts, request)
        : request.SortOrder == SortOrder.Ascending ? posts.Reverse() : posts;

    public static SearchPostsResponse Page(Store store, SearchPostsRequest request, IEnumerable<Post> posts)
    {
        var page = posts.Page(request);
        var counts = request.WithTags ? TagCounts(store) : null;
        return new SearchPostsResponse { Items = page.Items.Select(e => Copy(store, e, counts, request.WithPostData)).ToList(), Cursor = page.Cursor };
    }

    /// <summary>Published posts per tag id.</summary>
    public static Dictionary<int, int> TagCounts(Store store) => store.Posts.Where(IsPublished)
        .SelectMany(e => e.Tags ?? []).GroupBy(e => e.Id).ToDictionary(e => e.Key, e => e.Count());

    public static Tag Copy(Tag tag, Dictionary<int, int>? counts) => new()
    {
        Id = tag.Id, Value = tag.Value, Type = tag.Type, UserId = tag.UserId, Count = counts?.GetValueOrDefault(tag.Id)
    };

    /// <summary>A copy to send: the uploader as the account now is, tags as the store now holds them (when counts are given).</summary>
    public static Post Copy(Store store, Post post, Dictionary<int, int>? counts, bool withData) => new()
    {
        Id = post.Id, Type = post.Type, Status = post.Status, Error = post.Error, Width = post.Width, Height = post.Height,
        Duration = post.Duration, Views = post.Views, Likes = post.Likes, Comments = post.Comments,
        Created = post.Created, Posted = post.Posted,
        Uploader = post.Uploader is null ? null : store.FindAccount(post.Uploader.Id)?.User ?? post.Uploader,
        Tags = counts is null ? null : (post.Tags ?? []).Select(t => Copy(store.Tags.FirstOrDefault(e => e.Id == t.Id) ?? t, counts)).ToArray(),
        Data = withData ? post.Data : null,
        Files = post.Files.ToList()
    };

    /// <summary>The author of a comment or report; a removed account shows as a bare user.</summary>
    public static User UserOf(Store store, int userId) => store.FindAccount(userId)?.User ?? new User { Id = userId, DisplayName = "Deleted user" };
}
