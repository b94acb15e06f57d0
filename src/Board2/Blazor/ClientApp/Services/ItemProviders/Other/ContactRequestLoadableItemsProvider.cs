/*
 * Pages contact requests twenty at a time, sending the optional Status filter with every page
 * request. A change to Status applies only to pages loaded afterwards. Items already held stay
 * until the caller resets.
 */
using Board2.Shared.Dto;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Other;

public class ContactRequestLoadableItemsProvider : LoadableItemsProviderBase<ContactRequest>
{
    private readonly IContactService _contactService;
    public ContactUsRequestStatus? Status { get; set; }

    public ContactRequestLoadableItemsProvider(IContactService contactService) : base(20)
    {
        _contactService = contactService;
    }


    protected override Task<RangeResponse<ContactRequest>> Load(RangeRequest request) => _contactService.List(new ContactRequestRangeRequest(request)
    {
        Status = Status
    });
}
