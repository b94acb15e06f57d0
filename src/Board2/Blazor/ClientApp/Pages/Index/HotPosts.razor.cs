/*
 * Shows hot posts for a period chosen by the optional URL segment, which GetHotType maps to a
 * PostHotType. OnParametersSetAsync builds a new HotPostProvider with a descending sort only when
 * that type changes. Before building it, it clears the provider and renders, so the old grid is
 * removed before a fresh one appears. The tabs link back to this same route, so switching tabs
 * goes through the same parameter path.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Board2.Shared.Common.Enums;
using Board2.Shared.Enums;
using Renrorix.Blazor.UI.Controls.Models;
using Board2.Shared.Dto.Posts;
using Renrorix.Blazor.UI.Controls.Components;

namespace Board2.Blazor.ClientApp.Pages.Index;

[Route("/hot/{urlData?}")]
public class HotPosts : ComponentBase
{
    [Inject]
    public IServiceScopeFactory ServiceScopeFactory { get; set; }
    
    [Parameter]
    public string UrlData { get; set; }
    
    /// <summary>
    /// The match ignores case: "day" and "month" pick their types, while null, blank or any other
    /// text, such as "week", gives All.
    /// </summary>
    private PostHotType GetHotType()
    {
        var type = PostHotType.All;
        if (string.IsNullOrWhiteSpace(UrlData))
        {
            return type;
        }

        switch (UrlData.ToLower())
        {
            case "day":
                type = PostHotType.Day;
                break;
            case "month":
                type = PostHotType.Month;
                break;
        }

        return type;
    }
    
    public List<AppTabsItem> TabItems { get; set; } = new List<AppTabsItem>()
    {
        new AppTabsItem("By day", "/hot/day"),
        new AppTabsItem("By week", "/hot/"),
        new AppTabsItem("By month", "/hot/month"),
    };
    
    public PostProviderBase? PostProvider { get; set; }
    
    private PostHotType? _prevHotType;

    /// <summary>
    /// The first build skips the delay because no grid has been shown yet.
    /// </summary>
    private bool _firstTime = true;

    protected override async Task OnParametersSetAsync()
    {
        var type = GetHotType();
        
        // True on the first call and whenever the segment maps to a different type; the same type
        // keeps the existing provider and its loaded posts.
        if (_prevHotType == null || _prevHotType != type)
        {
            // Clearing the provider and rendering drops the grid from the tree, so the next grid
            // starts with fresh state instead of reusing the old one.
            PostProvider = null;
            StateHasChanged();

            if (!_firstTime)
            {
                // The short wait yields, letting the render without the grid happen before the new
                // provider is assigned.
                await Task.Delay(100);
            }
            
            PostProvider = new HotPostProvider(ServiceScopeFactory, type);
            PostProvider.SearchModel = new SearchPostsRequest
            {
                SortOrder = SortOrder.Descending
            };
            StateHasChanged();

            // Stored only after the new provider is set, so the next call compares against the
            // type actually loaded.
            _prevHotType = type;
            _firstTime = false;
        }
        
        await base.OnParametersSetAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SeoBase>(0);
        // The canonical path is /hot for every period.
        builder.AddAttribute(1, "Canonical", "/hot");
        builder.AddAttribute(2, "Title", "Hot");
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "center-container");
        builder.AddAttribute(6, "b-7beq5byw08");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card b-card");
        builder.AddAttribute(9, "b-7beq5byw08");
        builder.AddMarkupContent(10,
            "<div class=\"header\" b-7beq5byw08><div class=\"title\" b-7beq5byw08>" +
            "<span class=\"icon material-icons\" translate=\"no\" b-7beq5byw08>whatshot</span>\n" +
            "                <span b-7beq5byw08>Most hot posts</span></div>\n" +
            "            <div class=\"subtitle\" b-7beq5byw08><span b-7beq5byw08>Data taken from user views over time</span></div></div>\n" +
            "        <div class=\"divider\" b-7beq5byw08></div>\n        ");
        builder.OpenComponent<AppTabs>(11);
        builder.AddAttribute(12, "Tabs", TabItems);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        if (PostProvider != null)
        {
            builder.OpenComponent<PostGridWithSearch>(13);
            builder.AddAttribute(14, "PostProvider", PostProvider);
            builder.AddAttribute(15, "Id", "hot");
            builder.AddAttribute(16, "EnableSort", false);
            builder.AddAttribute(17, "EnableLayoutSwitch", true);
            builder.CloseComponent();
        }
    }
}
