// Stand-in for the maker's Auth.Common library: the client imports Auth.Common.Models but names
// none of its members, so the namespace only has to exist.
namespace Auth.Common.Models;

internal static class NamespaceAnchor;
