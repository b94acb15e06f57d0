/*
 * Takes contact form messages and lets admins page through them and mark them processed.
 */
using Board2.Shared.Dto;
using Board2.Shared.Models;
using Core.Models.Range;

namespace Board2.Shared.Interfaces;

public interface IContactService
{
    Task Submit(ContactUsDtoRequest request);
    Task<RangeResponse<ContactRequest>> List(ContactRequestRangeRequest request);
    /// <summary>
    /// ContactRequest.Status has only None and Processed, so the flag chooses between them.
    /// </summary>
    Task ChangeIsProcessed(int id, bool isProcessed);
}
