// The client imports Board2.Shared.Models.Common.Auth but names none of its types, so the namespace only has to exist.
namespace Board2.Shared.Models.Common.Auth;

internal static class NamespaceAnchor;
