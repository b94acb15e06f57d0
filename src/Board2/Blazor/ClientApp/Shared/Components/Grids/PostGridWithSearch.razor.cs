/*
 * Code-behind for a post grid that keeps a post search (tags, sort, type) in step with the browser
 * query string and with a post provider, and can tie that search to a saved user search. Each
 * filter method changes SearchModel and then calls SetSearchModel. SetSearchModel drops the saved
 * search when the model is empty, rewrites the URL and passes the model to PostProvider.
 * Navigation the component starts itself is flagged with _locationChanged so OnLocationChanged
 * ignores it, while other URL changes on the same page are parsed back into the model. The layout
 * cycles between Grid, Masonry and Wall, and the choice is persisted in application storage.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Models;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Microsoft.AspNetCore.Components;
using Board2.Shared;
using Microsoft.AspNetCore.Components.Routing;
using Board2.Shared.Common;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Common.Enums;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces.UI;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.Tags;
using LibApplicationStorage.Common;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Renrorix.Blazor.UI.Controls.Models;

namespace Board2.Blazor.ClientApp.Shared.Components.Grids;

public partial class PostGridWithSearch : IDisposable
{
    /// <summary>
    /// Query-string key whose integer value GetPostUserSearchFromUrl reads as the id of a saved
    /// search.
    /// </summary>
    public const string SearchQueryKey = "SearchId";
    
    private bool _isInitialized;
    /// <summary>
    /// Set when filters are edited while a saved search is selected, or whenever the filters modal
    /// returns; SetSearch and UpdateSearchData reset it.
    /// </summary>
    private bool _isSearchChanged;
    /// <summary>
    /// Raised just before this component navigates, so the next location event that passes the page
    /// and duplicate checks is treated as self-caused and skipped.
    /// </summary>
    private bool _locationChanged;
    /// <summary>
    /// Last URI seen by OnLocationChanged; an event carrying the same URI is dropped.
    /// </summary>
    private string? _prevLocation;
    /// <summary>
    /// Page URL without its query, captured at initialization; location events for any other page
    /// are ignored.
    /// </summary>
    private string? _initLocation;
    private bool _disposed;

    /// <summary>
    /// Overwrites the stored data of CurrentSearch with the current SearchModel for the signed-in
    /// user, then clears the changed flag and re-renders; it does nothing without a selected search
    /// or a user.
    /// </summary>
    private async Task UpdateSearchData()
    {
        if (CurrentSearch is null)
        {
            return;
        }
        
        var user = UserStateService.GetUser();
        if (user is null)
        {
            return;
        }
        await PostUserSearchesService.UpdateData(SearchModel, CurrentSearch.Id, user.Id);
        _isSearchChanged = false;
        StateHasChanged();
        ToastService.ShowInfo($"Search '{CurrentSearch.Title}' was updated");
    }

    /// <summary>
    /// Loads the full saved search by id, makes it current (which also records it as recent), then
    /// applies its filters through SetSearchModel. Being async void, its exceptions do not reach
    /// the caller.
    /// </summary>
    private async void SelectSearch(PostUserSearchShort model)
    {
        var user = UserStateService.GetUser();
        if (user is null)
        {
            return;
        }
        var search = await PostUserSearchesService.Get(model.Id, user.Id);
        if (search is not null)
        {
            SetSearch(search);
            SetSearchModel(search.Data);
            StateHasChanged();
        }
    }

    /// <summary>
    /// Cycles from the stored value, not from the PostGridLayout property: Grid to Masonry, Masonry
    /// to Wall, Wall to Grid; anything else, such as nothing stored, becomes Masonry.
    /// </summary>
    private async Task ChangeGridLayout()
    {
        var storedLayout = await ApplicationStorage.Get<PostGridLayout>(AppApplicationStorageFields.GridView);

        var newLayout = storedLayout switch
        {
            PostGridLayout.Grid => PostGridLayout.Masonry,
            PostGridLayout.Masonry => PostGridLayout.Wall,
            PostGridLayout.Wall => PostGridLayout.Grid,
            _ => PostGridLayout.Masonry
        };
        PostGridLayout = newLayout;
        await ApplicationStorage.Save(AppApplicationStorageFields.GridView, newLayout, true);
        await ClientAnalytics.TrackEvent("change_grid_layout_mode", ClientAnalyticsEventCategories.Grid, new Dictionary<string, object>()
        {
            {"mode", newLayout.ToString()},
        });

        // Wall pages hold 10 posts with tags and data and reset the provider; other layouts go
        // back to 30 plain posts without calling Reset.
        if (newLayout == PostGridLayout.Wall)
        {
            PostProvider.Take = 10;
            PostProvider.WithTags = true;
            PostProvider.WithData = true;
            PostProvider.Reset();
        }
        else
        {
            PostProvider.Take = 30;
            PostProvider.WithTags = false;
            PostProvider.WithData = false;
        }
    }

    /// <summary>
    /// Resets tags, sort (default field, descending) and type. The saved search is kept unless the
    /// resulting model counts as empty, in which case SetSearchModel clears it.
    /// </summary>
    public void Clear()
    {
        SearchModel.IncludeTags?.Clear();
        SearchModel.ExcludeTags?.Clear();
        SearchModel.SortBy = default;
        SearchModel.SortOrder = SortOrder.Descending;
        SearchModel.Type = null;
        SetSearchModel(SearchModel);
    }

    public void ClearAll()
    {
        // The saved search is detached first, so the reset model is not tied to it.
        SetSearch(null);
        Clear();
    }

    /// <summary>
    /// Replaces the whole filter with the single tag and detaches from any saved search, so the
    /// change is not flagged as an edit.
    /// </summary>
    public void SelectTag(string tag)
    {
        SearchModel.IncludeTags?.Clear();
        SearchModel.ExcludeTags?.Clear();
        SearchModel.SortBy = default;
        SearchModel.SortOrder = SortOrder.Descending;
        SearchModel.Type = null;
        SearchModel.IncludeTag(tag);
        SetSearch(null);
        SetSearchModel(SearchModel);
    }

    /// <summary>
    /// The changed flag is only raised when a saved search is active; see MarkSearchChanged.
    /// </summary>
    public void IncludeTag(string tag)
    {
        SearchModel.IncludeTag(tag);
        MarkSearchChanged();
        SetSearchModel(SearchModel);
    }

    public void RemoveTag(string tag)
    {
        SearchModel.RemoveTag(tag);
        MarkSearchChanged();
        SetSearchModel(SearchModel);
    }

    public void RemoveSort()
    {
        SearchModel.SortBy = default;
        SearchModel.SortOrder = SortOrder.Descending;
        MarkSearchChanged();
        SetSearchModel(SearchModel);
    }
    
    public void RemoveType()
    {
        SearchModel.Type = null;
        MarkSearchChanged();
        SetSearchModel(SearchModel);
    }

    [Inject] public required IClientAnalytics ClientAnalytics { get; set; }
    
    [Inject] public required IRecentSearchesService RecentSearchesService { get; set; }
    
    [Inject] public required IApplicationStorage ApplicationStorage { get; set; }
    
    [Inject] public required NavigationManager NavigationManager { get; set; }
    
    [Inject] public required IDialogService DialogService { get; set; }
    
    [Inject] public required IPostUserSearchesService PostUserSearchesService { get; set; }
    
    [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
    
    [Inject] public required IUserStateService UserStateService { get; set; }
    
    [Inject] public required IToastService ToastService { get; set; }
    
    [Inject] public required CacheState CacheState { get; set; }
    
    [Inject] public required ITagService TagService { get; set; }
    
    [Parameter] public string? Id { get; set; }
    
     [Parameter] public bool EnableSort { get; set; } = true;
    
    [Parameter] public bool UseLinks { get; set; } = true;
    
    [Parameter] public List<Tag>? InitialTags { get; set; }
    
    [EditorRequired] [Parameter] public PostProviderBase PostProvider { get; set; } = default!;
    
    [Parameter] public bool EnableLayoutSwitch { get; set; }
    
    [Parameter] public EventCallback<SearchPostsRequest> FilterChanged { get; set; }
    
    [Parameter] public string? PanelCss { get; set; }
    
    public List<PostUserSearchShort>? Searches { get; set; }
    
    public PostUserSearch? CurrentSearch { get; set; }

    /// <summary>
    /// For example, a Type of X yields "Type - X".
    /// </summary>
    public string GetTypeTitle => $"Type - {SearchModel.Type}";
    
    public PostGridLayout PostGridLayout { get; set; } = PostGridLayout.Grid;

    public SearchPostsRequest SearchModel { get; set; } = new ();

    [Parameter] public RenderFragment<Post>? PostTemplate { get; set; }
    
    [Parameter] public RenderFragment? NoContentTemplate { get; set; }
    
    [Parameter] public RenderFragment? HeaderContent { get; set; }

    /// <summary>
    /// Material-style icon name per layout; Grid and any other value map to "apps".
    /// </summary>
    public string LayoutSwitchIcon => PostGridLayout switch
    {
        PostGridLayout.Wall => "view_day",
        PostGridLayout.Masonry => "dashboard",
        _ => "apps"
    };

    /// <summary>
    /// Selecting or clearing a search also resets the changed flag; only a non-null search is
    /// recorded in recent searches.
    /// </summary>
    public void SetSearch(PostUserSearch? search)
    {
        CurrentSearch = search;
        _isSearchChanged = false;
        if (search != null)
        {
            RecentSearchesService.Save(search.Id);
        }
    }

    public void SetSearchModel(SearchPostsRequest model)
    {
        // An empty model cannot belong to a saved search, so the saved search is cleared before
        // the model is applied.
        if (model.IsEmpty())
        {
            SetSearch(null);
        }
        SearchModel = model;
        ChangeNavigationUrl();
        PostProvider.SetSearchModel(SearchModel);
    }
    
    /// <summary>
    /// Keeps the current path and replaces only the query. An empty model navigates to the bare
    /// path.
    /// </summary>
    private void ChangeNavigationUrl()
    {
        // Set before NavigateTo so the location handler sees the flag when the resulting event
        // arrives.
        _locationChanged = true;
        var url = new Uri(NavigationManager.Uri);
        if (SearchModel.IsEmpty())
        {
            NavigationManager.NavigateTo(url.LocalPath);
            return;
        }

        // Without sorting enabled the sort fields are left out of the query string.
        if (EnableSort)
        {
            NavigationManager.NavigateTo(url.LocalPath + "?" + SearchModel.ToNavString());
        }
        else
        {
            NavigationManager.NavigateTo(url.LocalPath + "?" + SearchModel.ToNavStringWithoutSorting());
        }
    }
    
    protected override async Task OnInitializedAsync()
    {
        // The URL is parsed first so the provider starts with the filters already in the address
        // bar.
        SearchModel = SearchPostsRequest.ParseFromUrl(NavigationManager.Uri);
        PostProvider.SearchModel = SearchModel;
        
        if (EnableLayoutSwitch)
        {
            // Storage is consulted only when switching is enabled; with no stored value this
            // becomes Masonry, and without switching the layout stays at Grid.
            PostGridLayout = await ApplicationStorage.Get<PostGridLayout?>(AppApplicationStorageFields.GridView) ?? PostGridLayout.Masonry;
        }

        // Applies the Wall paging settings for a restored layout, without calling Reset here.
        if (PostGridLayout == PostGridLayout.Wall)
        {
            PostProvider.Take = 10;
            PostProvider.WithTags = true;
            PostProvider.WithData = true;
        }
       
        // Baselines are captured before subscribing so the first event can be compared with them.
        _prevLocation = NavigationManager.Uri;
        
        _initLocation = GetBaseUrl();
        
        NavigationManager.LocationChanged += OnLocationChanged;

        _isInitialized = true;
        
        await base.OnInitializedAsync();
    }
    
    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        // If we aren't root page.
        if (GetBaseUrl() != _initLocation)
        {
            return;
        }

        // If component already destroyed.
        if (_disposed)
        {
            return;
        }
        
        // The flag is consumed by every event that reaches this point, so it only suppresses one
        // navigation.
        var wasQueryCall = _locationChanged;
        _locationChanged = false;
        var beforeLocation = _prevLocation;
        _prevLocation = NavigationManager.Uri;
        
        // Make sure this isn't called from subscribers for adding query string.
        if (beforeLocation is not null && beforeLocation.Equals(_prevLocation))
        {
            return;
        }

        // _prevLocation has already been updated above even for self-caused navigation, keeping
        // the duplicate check accurate.
        if (wasQueryCall)
        {
            return;
        }
        
        Console.WriteLine($"Grid - location changed");

        // The URL is re-parsed and applied through InvokeAsync so the state change and re-render
        // run on the component's dispatcher; the returned task is not awaited.
        InvokeAsync(() =>
        {
            var reqModel = SearchPostsRequest.ParseFromUrl(NavigationManager.Uri);
            SetSearchModel(reqModel);
            StateHasChanged();
        });
    }

    private string GetBaseUrl()
    {
        var uri = NavigationManager.Uri;
        var ind = uri.IndexOf('?');
        if (ind > 0)
        {
            uri = uri.Remove(ind);
        }
        return uri;
    }

    /// <summary>
    /// Skips anonymous users. Otherwise it resolves the searches service from a new scope and
    /// fetches the short list through CacheState under the fixed key "user_searches".
    /// </summary>
    private async Task ReloadSearches()
    {
        var currentUser = UserStateService.GetUser();
        if (currentUser != null)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IPostUserSearchesService>();
            Searches = await CacheState.Get("user_searches", async () => await service.GetShortShort(currentUser.Id));
        }
    }

    private void MarkSearchChanged()
    {
        if (CurrentSearch != null)
        {
            _isSearchChanged = true;
        }
    }

    /// <summary>
    /// Returns null when the query has no integer search id, when there is no user, or when the
    /// lookup throws.
    /// </summary>
    private async Task<PostUserSearch?> GetPostUserSearchFromUrl()
    {
        if (NavigationManager.TryGetQueryString<int>(SearchQueryKey, out var id))
        {
            var user = UserStateService.GetUser();
            if (user != null)
            {
                try
                {
                    using var scope = ServiceScopeFactory.CreateScope();
                    var service = scope.ServiceProvider.GetRequiredService<IPostUserSearchesService>();
                    // Cached per id. Errors are logged and yield null.
                    return await CacheState.Get($"user_search/{id}", async () => await service.Get(id, user.Id));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unsubscribing stops new events, and the flag makes any handler call still in flight return
    /// early.
    /// </summary>
    public void Dispose()
    {
        NavigationManager.LocationChanged -= OnLocationChanged;
        _disposed = true;
    }

    public void ChangePostSortBy(PostSortBy? sortBy)
    {
        // A null selection falls back to the default sort field.
        SearchModel.SortBy = sortBy ?? default;
        MarkSearchChanged();
        SetSearchModel(SearchModel);
        StateHasChanged();
    }
    
    public void OpenFiltersModal()
    {
        // The modal edits a clone, so SearchModel stays unchanged until the callback applies the
        // returned request.
        DialogService.Open<PostFiltersModal, PostFiltersModalData, SearchPostsRequest>(new PostFiltersModalData()
        {
            EnableSort = EnableSort,
            Request = SearchModel.CloneModel()
        }, result =>
        {
            // Marked as changed unconditionally, even when no saved search is selected.
            _isSearchChanged = true;
            SetSearchModel(result);
            StateHasChanged();
        });
    }
}
