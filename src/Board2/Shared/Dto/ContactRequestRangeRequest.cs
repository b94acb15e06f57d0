using Board2.Shared.Enums;
using Core.Models.Range;

namespace Board2.Shared.Dto;

/// <summary>A page of contact requests; a null Status lists all.</summary>
public class ContactRequestRangeRequest : RangeRequest
{
    public ContactUsRequestStatus? Status { get; set; }

    public ContactRequestRangeRequest() { }

    public ContactRequestRangeRequest(RangeRequest range)
    {
        Cursor = range.Cursor;
        Take = range.Take;
    }
}
