using Core.Models.Range;

namespace Board2.Shared.Dto.Moderation;

/// <summary>A page of the votes on one moderation entry.</summary>
public class ListPostModerationVotes : RangeRequest
{
    public int PostModerationId { get; set; }

    public ListPostModerationVotes() { }

    public ListPostModerationVotes(RangeRequest range)
    {
        Cursor = range.Cursor;
        Take = range.Take;
    }
}
