using Board2.Shared.Enums;
using Core.Models.Range;

namespace Board2.Shared.Models.Moderation;

/// <summary>A page of moderation entries with one status (All for every status).</summary>
public class SearchPostModerationRequest : RangeRequest
{
    public PostModerationStatus Status { get; set; }

    public SearchPostModerationRequest() { }

    public SearchPostModerationRequest(RangeRequest range)
    {
        Cursor = range.Cursor;
        Take = range.Take;
    }
}
