// Stand-in for the Board2 back end: premium payments (IPremiumService); nothing is ever paid here.
using Board2.Shared.Interfaces;
using Commerce.Shared.Models;
using Core.Models.Range;

namespace Board2.Server.Accounts;

public class PremiumService(Session session) : IPremiumService
{
    public Task<RangeResponse<Payment>> ListUserPayments(RangeRequest request, int userId)
    {
        session.RequireSelf(userId);
        return Task.FromResult(new RangeResponse<Payment>());
    }
}
