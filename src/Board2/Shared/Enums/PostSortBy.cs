namespace Board2.Shared.Enums;

/// <summary>Post orders; the number goes into links ("sort=", best-posts nav data).</summary>
public enum PostSortBy
{
    Latest,
    TopRated,
    MostViewed
}
