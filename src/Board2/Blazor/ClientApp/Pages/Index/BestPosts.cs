/*
 * Shows the "best posts" page, where GetSortBy and GetTimeRange turn the route's sort and time
 * strings into enum values. OnParametersSet creates one BestPostProvider on first use. On each
 * parameter set it copies the current sort and range into that provider, and resets it only when
 * either value has changed. Clicking a tab changes no state directly: ChangeSort and
 * ChangeTimeRange navigate to a new /best URL, and the route values that come back drive
 * OnParametersSet. BuildRenderTree draws SEO data and two rows of tabs, and adds a post grid fed
 * by the provider once the provider exists.
 */
using Board2.Shared.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Board2.Shared.Enums;
using Renrorix.Blazor.UI.Controls.Models;
using Microsoft.JSInterop;
using Renrorix.Blazor.UI.Controls.Components;

namespace Board2.Blazor.ClientApp.Pages.Index;

/// <summary>
/// Missing segments fall back to defaults, so /best, /best/top_rated and /best/top_rated/weekly all
/// show top rated weekly posts.
/// </summary>
[Route("/best")]
[Route("/best/{SortStr}")]
[Route("/best/{SortStr}/{TimeStr}")]
public class BestPosts : ComponentBase
{
    [Inject]
    public required IServiceScopeFactory ServiceScopeFactory { get; set; }
    
    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    [Inject]
    public required IJSRuntime JsRuntime { get; set; }

    [Parameter]
    public string TimeStr { get; set; }
    
    [Parameter]
    public string SortStr { get; set; }

    /// <summary>
    /// Computed from the route string on every read, so it always matches the current URL, while
    /// PostProvider.Sort lags behind until OnParametersSet copies it over.
    /// </summary>
    public PostSortBy Sort => GetSortBy(SortStr);
    
    public BestPostProvider.TimeRange Time => GetTimeRange(TimeStr);

    /// <summary>
    /// Kept for the life of the component so loaded results survive repeated parameter sets; only
    /// OnParametersSet assigns it.
    /// </summary>
    public BestPostProvider PostProvider { get; set; }

    /// <summary>
    /// Reads the provider's sort rather than Sort, so the highlighted tab matches what the grid is
    /// loading; with no provider yet, no tab is active.
    /// </summary>
    private bool PostSortBySelected(PostSortBy sort)
    {
        if (PostProvider == null)
        {
            return false;
        }
        
        return PostProvider.Sort == sort;
    }

    private bool TimeRangeSelected(BestPostProvider.TimeRange time)
    {
        if (PostProvider == null)
        {
            return false;
        }

        return PostProvider.Time == time;
    }

    protected override void OnParametersSet()
    {
        // True only after the first call and when the sort or range differs from the provider's,
        // so parameters set again with the same values keep the loaded results.
        var postFilterChanged = PostProvider != null && (PostProvider.Sort != Sort || PostProvider.Time != Time);
        
        if (PostProvider == null)
        {
            PostProvider = new BestPostProvider(ServiceScopeFactory);   
        }
        
        // The change test above must run before these assignments, because afterwards provider and
        // route values are equal and the test would always be false.
        PostProvider.Sort = Sort;
        PostProvider.Time = Time;

        if (postFilterChanged)
        {
            // Reset runs after both new values are in place, so the provider reloads with the new
            // sort and range together.
            PostProvider.Reset();
        }
        
        base.OnParametersSet();
    }

    private void ChangeSort(PostSortBy sort)
    {
        // The current query string is carried over, so from /best/top_rated/daily?q=cats,
        // ChangeSort(MostViewed) goes to /best/most_viewed/daily?q=cats.
        var prevUri = new Uri(NavigationManager.Uri);
        
        // The current time range is written out in full, so even from a bare /best the new URL has
        // both segments.
        NavigationManager.NavigateTo($"/best/{SortToStr(sort)}/{TimeRangeToStr(Time)}{prevUri.Query}");
    }
    
    private void ChangeTimeRange(BestPostProvider.TimeRange time)
    {
        var prevUri = new Uri(NavigationManager.Uri);
        
        NavigationManager.NavigateTo($"/best/{SortToStr(Sort)}/{TimeRangeToStr(time)}{prevUri.Query}");
    }

    /// <summary>
    /// Only the exact text "most_viewed" maps to MostViewed; null, empty, "Most_Viewed" or any
    /// other text, "top_rated" included, gives TopRated.
    /// </summary>
    private PostSortBy GetSortBy(string str)
    {
        if (str == "most_viewed")
        {
            return PostSortBy.MostViewed;
        }
        
        return PostSortBy.TopRated;
    }

    /// <summary>
    /// Anything other than the three listed strings, null included, yields Weekly, which is why
    /// "weekly" needs no case of its own.
    /// </summary>
    private BestPostProvider.TimeRange GetTimeRange(string str)
    {
        switch (str)
        {
            case "daily":
                return BestPostProvider.TimeRange.Daily;
            case "monthly":
                return BestPostProvider.TimeRange.Monthly;
            case "all_time":
                return BestPostProvider.TimeRange.AllTime;
        }

        return BestPostProvider.TimeRange.Weekly;
    }

    /// <summary>
    /// Inverse of GetTimeRange; both must use the same strings, or a round trip through the URL
    /// would change the range.
    /// </summary>
    private string TimeRangeToStr(BestPostProvider.TimeRange range)
    {
        switch (range)
        {
            case BestPostProvider.TimeRange.Daily:
                return "daily";
            case BestPostProvider.TimeRange.Monthly:
                return "monthly";
            case BestPostProvider.TimeRange.AllTime:
                return "all_time";
        }

        return "weekly";
    }

    /// <summary>
    /// Inverse of GetSortBy; TopRated and any other value give "top_rated".
    /// </summary>
    private string SortToStr(PostSortBy type)
    {
        if (type == PostSortBy.MostViewed)
        {
            return "most_viewed";
        }

        return "top_rated";
    }

    private string TimeRangeToStrHuman(BestPostProvider.TimeRange range)
    {
        switch (range)
        {
            case BestPostProvider.TimeRange.Daily:
                return "Daily";
            case BestPostProvider.TimeRange.Monthly:
                return "Monthly";
            case BestPostProvider.TimeRange.AllTime:
                return "All time";
        }

        return "Weekly";
    }

    private string SortToStrHuman(PostSortBy type)
    {
        if (type == PostSortBy.MostViewed)
        {
            return "Most viewed";
        }
        
        return "Top rated";
    }
    
    /// <summary>
    /// For /best/most_viewed/daily this gives "Most viewed - Daily".
    /// </summary>
    private string GetTitle()
    {
        return SortToStrHuman(Sort) + " - " + TimeRangeToStrHuman(Time);
    }
    
    /// <summary>
    /// Built from the parsed values rather than the raw URL, so /best and /best/top_rated/weekly
    /// share the canonical /best/top_rated/weekly, and any query string is dropped.
    /// </summary>
    private string GetCanonical()
    {
        return $"/best/{SortToStr(Sort)}/{TimeRangeToStr(Time)}";
    }

    /// <summary>
    /// An inactive tab gets "b-tabs-item " with a trailing space, which leaves the class list
    /// unchanged.
    /// </summary>
    private string TabClass(bool active)
    {
        return "b-tabs-item " + (active ? "b-tabs-item_active" : "");
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per call site so the renderer can match elements between
        // renders; a newly added element needs its own unused number.
        builder.OpenComponent<SeoBase>(0);
        builder.AddAttribute(1, "Canonical", GetCanonical());
        builder.AddAttribute(2, "Title", GetTitle());
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "search-container");
        builder.AddAttribute(6, "b-ady3356mzz");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card b-card");
        builder.AddAttribute(9, "b-ady3356mzz");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "b-tabs");
        builder.AddAttribute(12, "b-ady3356mzz");

        builder.OpenElement(13, "button");
        // The handler only navigates; the tab becomes active once the route change has reached
        // OnParametersSet.
        builder.AddAttribute(14, "onclick", () => ChangeSort(PostSortBy.TopRated));
        builder.AddAttribute(15, "class", TabClass(PostSortBySelected(PostSortBy.TopRated)));
        builder.AddAttribute(16, "b-ady3356mzz");
        builder.AddMarkupContent(17, "<span b-ady3356mzz>Top rated</span>");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n            ");

        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "onclick", () => ChangeSort(PostSortBy.MostViewed));
        builder.AddAttribute(21, "class", TabClass(PostSortBySelected(PostSortBy.MostViewed)));
        builder.AddAttribute(22, "b-ady3356mzz");
        builder.AddMarkupContent(23, "<span b-ady3356mzz>Most viewed</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(24, "\n\n    ");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "card b-card");
        builder.AddAttribute(27, "b-ady3356mzz");
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "b-tabs");
        builder.AddAttribute(30, "b-ady3356mzz");

        builder.OpenElement(31, "button");
        builder.AddAttribute(32, "onclick", () => ChangeTimeRange(BestPostProvider.TimeRange.Daily));
        builder.AddAttribute(33, "class", TabClass(TimeRangeSelected(BestPostProvider.TimeRange.Daily)));
        builder.AddAttribute(34, "b-ady3356mzz");
        builder.AddMarkupContent(35, "<span b-ady3356mzz>Daily</span>");
        builder.CloseElement();
        builder.AddMarkupContent(36, "\n            ");

        builder.OpenElement(37, "button");
        builder.AddAttribute(38, "onclick", () => ChangeTimeRange(BestPostProvider.TimeRange.Weekly));
        builder.AddAttribute(39, "class", TabClass(TimeRangeSelected(BestPostProvider.TimeRange.Weekly)));
        builder.AddAttribute(40, "b-ady3356mzz");
        builder.AddMarkupContent(41, "<span b-ady3356mzz>Weekly</span>");
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n            ");

        builder.OpenElement(43, "button");
        builder.AddAttribute(44, "onclick", () => ChangeTimeRange(BestPostProvider.TimeRange.Monthly));
        builder.AddAttribute(45, "class", TabClass(TimeRangeSelected(BestPostProvider.TimeRange.Monthly)));
        builder.AddAttribute(46, "b-ady3356mzz");
        builder.AddMarkupContent(47, "<span b-ady3356mzz>Monthly</span>");
        builder.CloseElement();
        builder.AddMarkupContent(48, "\n            ");

        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "onclick", () => ChangeTimeRange(BestPostProvider.TimeRange.AllTime));
        builder.AddAttribute(51, "class", TabClass(TimeRangeSelected(BestPostProvider.TimeRange.AllTime)));
        builder.AddAttribute(52, "b-ady3356mzz");
        builder.AddMarkupContent(53, "<span b-ady3356mzz>All time</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The grid is added only after a provider exists and gets the same provider instance on
        // every render, so filter changes reach it through that instance's Reset.
        if (PostProvider != null)
        {
            builder.OpenComponent<PostGridWithSearch>(54);
            builder.AddAttribute(55, "PostProvider", (PostProviderBase)PostProvider);
            builder.AddAttribute(56, "Id", "best");
            builder.AddAttribute(57, "EnableLayoutSwitch", true);
            builder.AddAttribute(58, "EnableSort", false);
            builder.CloseComponent();
        }
    }
}
