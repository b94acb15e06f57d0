using Board2.Shared.Enums;
using Core.Models.Range;

namespace Board2.Shared.Dto.Posts;

/// <summary>A page of post reports; null filters match all.</summary>
public class ListPostReportDto : RangeRequest
{
    public PostReportStatus? Status { get; set; }
    /// <summary>The reporting user.</summary>
    public int? UserId { get; set; }
    /// <summary>Only reports sent by guests.</summary>
    public bool SearchOnlyAnonymous { get; set; }

    public ListPostReportDto() { }

    public ListPostReportDto(RangeRequest range)
    {
        Cursor = range.Cursor;
        Take = range.Take;
    }
}
