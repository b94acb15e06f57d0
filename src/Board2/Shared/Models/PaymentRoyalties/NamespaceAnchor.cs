// The client imports Board2.Shared.Models.PaymentRoyalties but names none of its types, so the namespace only has to exist.
namespace Board2.Shared.Models.PaymentRoyalties;

internal static class NamespaceAnchor;
