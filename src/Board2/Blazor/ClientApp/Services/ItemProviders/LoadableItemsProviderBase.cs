/*
 * Cursor paging shared by the item providers. Subclasses fetch a single page in Load, and this
 * base appends results to Items, carries the server cursor to the next call and decides whether
 * more pages remain. LoadMore adds the next page, Init seeds state from an already fetched
 * response, and Reset clears everything and loads again from the start.
 */
using Core.Models.Range;
using System.Collections.Generic;

namespace Board2.Blazor.ClientApp.Services.ItemProviders;

public abstract class LoadableItemsProviderBase<T> : ILoadableItemsProvider<T>
{
    private readonly int _take;

    private string? _cursor;


    public List<T> Items { get; } = new();
    public bool CanLoadMore { get; private set; } = true;


    protected LoadableItemsProviderBase(int take)
    {
        _take = take;
    }

    protected abstract Task<RangeResponse<T>> Load(RangeRequest request);

    public async Task<RangeResponse<T>?> LoadMore()
    {
        // IsLoading is cleared in the finally block, so it also resets when loading is already
        // finished or when Load throws.
        IsLoading = true;

        try
        {
            if (!CanLoadMore)
            {
                return null;
            }

            var response = await Load(new RangeRequest
            {
                Cursor = _cursor,
                Take = _take
            });

            // A page counts as full only when it has exactly take items. With take 20, a page of
            // 20 keeps loading enabled, while 19 items or a null list ends it. A last page of
            // exactly 20 therefore costs one more, empty request.
            CanLoadMore = response.Items?.Count == _take;
            _cursor = response.Cursor;

            if (response.Items != null)
            {
                Items.AddRange(response.Items);
            }

            return response;
        }
        finally
        {
            IsLoading = false;
        }
    }

    public void Init(RangeResponse<T> response)
    {
        Items.Clear();
        if (response.Items != null)
        {
            Items.AddRange(response.Items);
        }
        _cursor = response.Cursor;
        CanLoadMore = response.Items?.Count == _take;
    }

    public async Task Reset()
    {
        _cursor = null;
        CanLoadMore = true;
        Items.Clear();

        await LoadMore();
    }


    #region ILoadableItemsProvider
    public bool IsLoading { get; private set; }
    #endregion
}
