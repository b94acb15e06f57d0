// Stand-in for the maker's Commerce library: one payment of a user; the client lists payments
// without reading any of their members.
namespace Commerce.Shared.Models;

public class Payment;
