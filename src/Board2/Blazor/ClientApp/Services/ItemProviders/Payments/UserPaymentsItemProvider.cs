/*
 * Pages one user's payments through the premium service, using the payments page-size constant.
 * The user id is fixed at construction, so listing another user needs a new provider.
 */
using Board2.Shared.Interfaces;
using Commerce.Shared.Models;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Payments;

public class UserPaymentsItemProvider : LoadableItemsProviderBase<Payment>
{
    private readonly IPremiumService _service;
    private readonly int _userId;

    public UserPaymentsItemProvider(IPremiumService service, int userId) : base(LoadableItemsProviderConstants.PAYMENTS)
    {
        _service = service;
        _userId = userId;
    }


    protected override Task<RangeResponse<Payment>> Load(RangeRequest request) => _service.ListUserPayments(request, _userId);
}
