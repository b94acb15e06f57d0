/*
 * Base for post feeds that differ only in the search they run. Subclasses supply Search, a
 * provider id and optional navigation data. LoadMore builds the request from SearchModel, the
 * status rule, the saved tag blacklist mode and the cursor, then runs the search in a new DI
 * scope. SetSearchModel and Reset restart paging and raise FilterChanged. GetPostLink encodes the
 * same search into a post URL.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using LibApplicationStorage.Common;
using Board2.Shared.Common.Enums;
using Board2.Shared.Common.Auth.Interfaces;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public abstract class PostProviderBase : IPostProvider
{
    private readonly IServiceScopeFactory _factory;

    private string? _cursor;
    /// <summary>
    /// Read once in the constructor, so a later change to the user's admin state is not seen by
    /// this instance.
    /// </summary>
    private readonly bool _isAdmin;


    protected abstract int ProviderId { get; }
    public abstract string HumanName { get; }


    public PostProviderBase(IServiceScopeFactory factory)
    {
        _factory = factory;

        using var scope = _factory.CreateScope();
        var userState = scope.ServiceProvider.GetRequiredService<IUserStateService>();
        _isAdmin = userState.IsAdmin();
    }

    #region Implementation

    protected abstract string? GetNavData();
    public abstract Task<SearchPostsResponse> Search(IPostSearchService service, SearchPostsRequest request);
    #endregion

    #region IPostProvider
    // GENERIC PROPS
    public int Take { get; set; } = 30;
    public bool CanLoadMore { get; set; } = true;
    public event Action? FilterChanged;
    public bool WithTags { get; set; }
    public bool WithData { get; set; }

    public SearchPostsRequest? SearchModel { get; set; }

    /// <summary>
    /// Paging state is cleared before FilterChanged is raised, so a listener that calls LoadMore
    /// right away starts at the first page of the new search.
    /// </summary>
    public void SetSearchModel(SearchPostsRequest model)
    {
        SearchModel = model;

        _cursor = null;
        CanLoadMore = true;

        FilterChanged?.Invoke();
    }

    public string GetPostLink(Post post)
    {
        if (SearchModel == null)
        {
            return $"/post/{post.Id}";
        }


        // Example: if ToNavString gives a=1, the provider id is 3 and the nav data is x, the link
        // is /post/7?a=1&pr=3&d=x. A provider id of 0 leaves out the pr part.
        var navQuery = SearchModel.ToNavString();
        if (ProviderId != 0)
        {
            navQuery = string.Join('&', navQuery, $"pr={ProviderId}");
        }

        var data = GetNavData();
        if (data != null)
        {
            navQuery = string.Join('&', navQuery, $"d={data}");
        }

        return string.IsNullOrEmpty(navQuery) ? $"/post/{post.Id}" : $"/post/{post.Id}?{navQuery}";
    }

    /// <summary>
    /// Uses the same &gt;= Take rule as LoadMore. A null response or a null item list counts as
    /// zero, which ends loading.
    /// </summary>
    public void Init(SearchPostsResponse? response)
    {
        _cursor = response?.Cursor;
        CanLoadMore = (response?.Items?.Count ?? 0) >= Take;
    }

    public SearchPostsRequest? GetRequest()
    {
        return SearchModel;
    }

    public void Reset()
    {
        _cursor = null;
        CanLoadMore = true;

        FilterChanged?.Invoke();
    }

    public async Task<SearchPostsResponse?>LoadMore()
    {
        // The blacklist mode is read from application storage on every call and falls back to
        // Replace when nothing is saved. This read happens before the CanLoadMore check, so it
        // runs even when no request follows.
        var blacklistType = BlacklistType.Replace;

        using (var scope = _factory.CreateScope())
        {
            var storage = scope.ServiceProvider.GetRequiredService<IApplicationStorage>();
            var savedBlacklistType = await storage.Get<BlacklistType?>(AppApplicationStorageFields.PostSearchTagBlacklistType);
            if (savedBlacklistType.HasValue)
            {
                blacklistType = savedBlacklistType.Value;
            }
        }

        if (!CanLoadMore)
        {
            return null;
        }

        SearchPostsRequest request = SearchModel ?? new SearchPostsRequest() { SortOrder = SortOrder.Descending };
        // Admins keep any status already set on the request and otherwise get Normal | Summary.
        // Other users always get Normal | Summary, which overrides the model.
        if (_isAdmin)
        {
            if (request.Status == null)
            {
                request.Status = PostStatus.Normal | PostStatus.Summary;
            }
        }
        else
        {
            request.Status = PostStatus.Normal | PostStatus.Summary;
        }
        request.Take = Take;
        request.BlacklistType = blacklistType;
        request.Cursor = _cursor;
        request.WithTags = WithTags;
        request.WithPostData = WithData;


        using var searchScope = _factory.CreateScope();
        var service = searchScope.ServiceProvider.GetRequiredService<IPostSearchService>();
        var response = await Search(service, request);

        _cursor = response?.Cursor;

        // A full page keeps loading enabled, so a last page of exactly Take items costs one more,
        // empty request; a null response, as in Init, ends loading.
        CanLoadMore = (response?.Items?.Count ?? 0) >= Take;
        return response;
    }
    #endregion

}
