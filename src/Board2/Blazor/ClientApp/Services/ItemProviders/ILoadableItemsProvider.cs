/*
 * Generic contract for a paged list, exposing its accumulated Items, a loading flag and
 * asynchronous LoadMore and Reset.
 */
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders;

public interface ILoadableItemsProvider<T>
{
    List<T> Items { get; }
    Task<RangeResponse<T>> LoadMore();
    void Init(RangeResponse<T> response);
    Task Reset();
    bool CanLoadMore { get; }
    bool IsLoading { get; }
}

/// <summary>
/// Fixed integer counts per list kind: comments and payments use 10, playlists 20.
/// </summary>
public static class LoadableItemsProviderConstants
{
    public const int POST_COMMENTS = 10;
    public const int PLAYLISTS = 20;
    public const int POST_PLAYLISTS = 20;
    public const int USER_PLAYLISTS = 20;
    public const int PAYMENTS = 10;
}
