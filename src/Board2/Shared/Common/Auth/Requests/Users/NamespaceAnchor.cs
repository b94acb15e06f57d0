// The client imports Board2.Shared.Common.Auth.Requests.Users but names none of its types, so the namespace only has to exist.
namespace Board2.Shared.Common.Auth.Requests.Users;

internal static class NamespaceAnchor;
