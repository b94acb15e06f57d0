using Core.Models.Range;

namespace Board2.Shared.Dto.Comments;

/// <summary>A page of comments.</summary>
public class CommentsRangeRequest : RangeRequest
{
    /// <summary>Whether the comments come with their target.</summary>
    public bool IncludeTarget { get; set; }

    public CommentsRangeRequest() { }

    public CommentsRangeRequest(RangeRequest range)
    {
        Cursor = range.Cursor;
        Take = range.Take;
    }
}
