// Stand-in for the Board2 back end: the one way its lists are paged.
using Core.Models.Range;

namespace Board2.Server;

public static class Paging
{
    /// <summary>
    /// One page; the cursor is the offset of the next one, also after the last page, so that a
    /// client asking once more gets an empty page instead of the first one again.
    /// </summary>
    public static RangeResponse<T> Page<T>(this IEnumerable<T> items, RangeRequest request)
    {
        var skip = int.TryParse(request.Cursor, out var offset) && offset > 0 ? offset : 0;
        var page = items.Skip(skip).Take(request.Take > 0 ? request.Take : 30).ToList();
        return new RangeResponse<T> { Items = page, Cursor = (skip + page.Count).ToString() };
    }
}
