using Board2.Shared.Common.Enums;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Models.Posts;
using Core.Models.Range;

namespace Board2.Shared.Dto.Posts;

/// <summary>
/// A post search: the filter the user picks (tags, type, sort) and what the feed adds to it
/// (status, blacklist, uploader, period, page). The user's filter travels in page links as a query
/// string, e.g. "tags=long_hair,cat&amp;type=1&amp;sort=2": ToNavString writes it, ParseFromUrl reads it.
/// </summary>
public class SearchPostsRequest : RangeRequest
{
    // Query keys of the nav string; enum values go as numbers.
    private const string TagsKey = "tags", ExcludeKey = "exclude", TypeKey = "type", SortKey = "sort", OrderKey = "order";

    public List<string>? IncludeTags { get; set; }
    public List<string>? ExcludeTags { get; set; }
    /// <summary>Null for every type.</summary>
    public PostType? Type { get; set; }
    public PostSortBy SortBy { get; set; }
    public SortOrder SortOrder { get; set; } = SortOrder.Descending;
    /// <summary>Posts having any of these flags; null for any status.</summary>
    public PostStatus? Status { get; set; }
    public BlacklistType BlacklistType { get; set; }
    public int? UploaderId { get; set; }
    /// <summary>Only posts published in the last this many days; null for no limit.</summary>
    public int? PostedFromDays { get; set; }
    /// <summary>Whether the posts come with their tags, and with their data.</summary>
    public bool WithTags { get; set; }
    public bool WithPostData { get; set; }

    /// <summary>Adds the tag to the included ones (once) and drops it from the excluded ones.</summary>
    public void IncludeTag(string tag)
    {
        if (string.IsNullOrWhiteSpace(tag))
            return;
        IncludeTags ??= new List<string>();
        if (!IncludeTags.Contains(tag))
            IncludeTags.Add(tag);
        ExcludeTags?.Remove(tag);
    }

    /// <summary>Drops the tag from the included and the excluded ones.</summary>
    public void RemoveTag(string tag)
    {
        IncludeTags?.Remove(tag);
        ExcludeTags?.Remove(tag);
    }

    /// <summary>No tags and no type chosen; the sort does not count.</summary>
    public bool IsFilterEmpty() => IncludeTags is null or { Count: 0 } && ExcludeTags is null or { Count: 0 } && Type is null;

    /// <summary>Nothing differs from a new search, so the nav string is empty.</summary>
    public bool IsEmpty() => IsFilterEmpty() && SortBy == default && SortOrder == SortOrder.Descending;

    /// <summary>A copy with its own tag lists.</summary>
    public SearchPostsRequest CloneModel()
    {
        var copy = (SearchPostsRequest)MemberwiseClone();
        copy.IncludeTags = IncludeTags?.ToList();
        copy.ExcludeTags = ExcludeTags?.ToList();
        return copy;
    }

    /// <summary>The user's filter as a query string without "?"; empty when IsEmpty.</summary>
    public string ToNavString() => ToNavString(true);

    /// <summary>As ToNavString, leaving out sort and order.</summary>
    public string ToNavStringWithoutSorting() => ToNavString(false);

    private string ToNavString(bool withSorting)
    {
        var parts = new List<string>();
        if (IncludeTags is { Count: > 0 })
            parts.Add($"{TagsKey}={string.Join(',', IncludeTags.Select(e => e.FormatTagToUrl()))}");
        if (ExcludeTags is { Count: > 0 })
            parts.Add($"{ExcludeKey}={string.Join(',', ExcludeTags.Select(e => e.FormatTagToUrl()))}");
        if (Type is not null)
            parts.Add($"{TypeKey}={(int)Type}");
        if (withSorting && SortBy != default)
            parts.Add($"{SortKey}={(int)SortBy}");
        if (withSorting && SortOrder != SortOrder.Descending)
            parts.Add($"{OrderKey}={(int)SortOrder}");
        return string.Join('&', parts);
    }

    /// <summary>The search a page address carries in its query; other keys and unknown values are ignored.</summary>
    public static SearchPostsRequest ParseFromUrl(string url)
    {
        var request = new SearchPostsRequest();
        var start = url.IndexOf('?');
        if (start < 0)
            return request;
        var query = url[(start + 1)..].Split('#')[0];
        foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var separator = pair.IndexOf('=');
            if (separator < 0)
                continue;
            var value = pair[(separator + 1)..];
            switch (pair[..separator])
            {
                case TagsKey:
                    request.IncludeTags = ParseTags(value);
                    break;
                case ExcludeKey:
                    request.ExcludeTags = ParseTags(value);
                    break;
                case TypeKey when TryParse<PostType>(value, out var type):
                    request.Type = type;
                    break;
                case SortKey when TryParse<PostSortBy>(value, out var sort):
                    request.SortBy = sort;
                    break;
                case OrderKey when TryParse<SortOrder>(value, out var order):
                    request.SortOrder = order;
                    break;
            }
        }
        return request;
    }

    private static List<string> ParseTags(string value) => value
        .Split(',', StringSplitOptions.RemoveEmptyEntries)
        .Select(e => Uri.UnescapeDataString(e).FormatTagFromUrl())
        .Where(e => e.Length > 0)
        .Distinct()
        .ToList();

    private static bool TryParse<T>(string value, out T result) where T : struct, Enum
    {
        result = default;
        if (!int.TryParse(value, out var number) || !Enum.IsDefined(typeof(T), number))
            return false;
        result = (T)Enum.ToObject(typeof(T), number);
        return true;
    }
}
