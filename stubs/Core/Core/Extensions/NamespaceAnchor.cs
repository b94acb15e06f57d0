// Stand-in for the maker's Core library: the client imports Core.Extensions but names none of its
// members, so the namespace only has to exist.
namespace Core.Extensions;

internal static class NamespaceAnchor;
