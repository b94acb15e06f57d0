/*
 * Forwards contact-form submission, paged listing and the processed flag to
 * api/ContactService/{method}.
 */
using Board2.Shared.Dto;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Core.Models.Range;

namespace Board2.API.Clients;

public class ContactServiceClient : ServiceClient<IContactService>, IContactService
{
    public ContactServiceClient(HttpClient http) : base(http) { }

    public Task Submit(ContactUsDtoRequest request) => Call(nameof(Submit), request);
    public Task<RangeResponse<ContactRequest>> List(ContactRequestRangeRequest request) => Call<RangeResponse<ContactRequest>>(nameof(List), request);
    /// <summary>
    /// The id and the flag travel as a two-element array, id first.
    /// </summary>
    public Task ChangeIsProcessed(int id, bool isProcessed) => Call(nameof(ChangeIsProcessed), id, isProcessed);
}
