namespace Board2.Shared.Enums;

/// <summary>Playlist orders; the number goes into links ("pSort=").</summary>
public enum PlaylistSortBy
{
    LastUpdated,
    TopRated,
    MostFollowed,
    /// <summary>Every playlist, newest first.</summary>
    All
}
