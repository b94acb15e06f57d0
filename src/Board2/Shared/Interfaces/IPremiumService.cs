/*
 * Pages through the payments a user has made, as Commerce payment records.
 */
using Commerce.Shared.Models;
using Core.Models.Range;

namespace Board2.Shared.Interfaces;

public interface IPremiumService
{
    Task<RangeResponse<Payment>> ListUserPayments(RangeRequest request, int userId);
}
