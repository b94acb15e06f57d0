// The client imports Board2.Shared.Models.Abstract but names none of its types, so the namespace only has to exist.
namespace Board2.Shared.Models.Abstract;

internal static class NamespaceAnchor;
