/*
 * Lays out posts as an absolutely positioned masonry grid whose positions are computed in C# from
 * the grid element's measured width. A rebuild is triggered by the Posts collection's Changed
 * event, or by a 250 ms timer once at least 250 ms have passed since the last window resize. The
 * rebuild assigns each sized post to the currently shortest column and stores its box by post id,
 * and BuildRenderTree renders only posts that have a box. Subscriptions and the timer start after
 * the first render and end in Dispose.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Models;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Components.Posts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Board2.Shared.Models.Posts;
using Renrorix.Blazor.UI.Controls.Services;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class PostMasonryGrid : ComponentBase, IDisposable
{
    [Inject]
    public required RenrorixUiEvents RenrorixUiEvents { get; set; }
    
    [Inject]
    public required NavigationManager NavigationManager { get; set; }
    
    [Inject]
    public required IJSRuntime JsRuntime { get; set; }
    
    [EditorRequired]
    [Parameter]
    public IPostGridPosts? Posts { get; set; }

    [Parameter]
    [EditorRequired]
    public IPostProvider PostProvider { get; set; }

    [Parameter]
    public RenderFragment<Post>? PostTemplate { get; set; }

    [Parameter]
    public bool UseLinks { get; set; } = true;

    [EditorRequired]
    [Parameter]
    public PostGrid Grid { get; set; }
    
    /// <summary>
    /// Height in pixels of the tallest column after the last rebuild, applied to the container; 0
    /// before the first layout.
    /// </summary>
    public int MasonryGridHeight;
    public ElementReference? MasonryGridElement { get; set; }

    /// <summary>
    /// Computed boxes keyed by post id. Entries are overwritten on each rebuild but never removed.
    /// </summary>
    private readonly Dictionary<int, MasonryItem> _masonryPosition = new();
    private Timer? _timer;
    /// <summary>
    /// A pending resize marker: non-null means a rebuild is due once 250 ms have passed since this
    /// time.
    /// </summary>
    private DateTime? _windowResizeTime;
    public bool IsLoading { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var gridHeight = $"{MasonryGridHeight}px";
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "masonry-grid");
        builder.AddAttribute(2, "style", "height: " + gridHeight);
        builder.AddElementReferenceCapture(3, value => MasonryGridElement = value);

        foreach (var post in Posts!)
        {
            var position = GetPostPosition(post);
            if (position is null)
            {
                // Posts without a computed box are not drawn, for example before the first layout
                // or when a post has zero width or height.
                continue;
            }

            var itemStyle = $"transform: translateX({position.Left}px) translateY({position.Top}px); width: {position.Width}px; height: {position.Height}px";
            builder.OpenElement(4, "a");
            builder.AddAttribute(5, "class", "masonry-item b-anim-appearance");
            builder.AddAttribute(6, "href", GetPostUrl(post));
            builder.AddAttribute(7, "style", itemStyle);
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToPost(post)));
            // Default navigation is suppressed so the click goes through NavigateToPost, while the
            // anchor still carries the href.
            builder.AddEventPreventDefaultAttribute(9, "onclick", true);
            // Keying by post id keeps each element's identity when posts are inserted or
            // reordered.
            builder.SetKey(post.Id);

            builder.OpenComponent<PostPreviewImage>(10);
            builder.AddAttribute(11, "Post", post);
            builder.AddAttribute(12, "Layout", PostGridLayout.Masonry);
            builder.CloseComponent();

            if (PostTemplate is not null)
            {
                builder.AddContent(13, PostTemplate(post));
            }

            builder.OpenComponent<PostInfo>(14);
            builder.AddAttribute(15, "Post", post);
            builder.AddAttribute(16, "IsBookmarked", Grid.GetUserActionState(post.Id).IsBookmarked);
            builder.AddAttribute(17, "IsLiked", Grid.GetUserActionState(post.Id).IsLiked);
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Runs on the timer's thread every 250 ms and debounces resizes: a resize at t=0 is handled on
    /// the first tick after t=250 ms. InvokeAsync then moves the rebuild onto the renderer's
    /// context.
    /// </summary>
    private void TimerCallBack(object? state)
    {
        if (_windowResizeTime.HasValue)
        {
            var delay = DateTime.UtcNow - _windowResizeTime;
            if (delay > TimeSpan.FromMilliseconds(250))
            {
                InvokeAsync(RebuildMasonryItems);
            }
        }
    }

    private MasonryItem? GetPostPosition(Post post)
    {
        _masonryPosition.TryGetValue(post.Id, out var masonryItem);
        return masonryItem;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Subscribed only after the first render, when MasonryGridElement has been captured
            // and can be measured.
            RenrorixUiEvents.OnResize += OnWindowResize;
            Posts!.Changed += RebuildMasonryItemsSafe;
            
            // Force rendering
            OnWindowResize(0, 0);

            // The resize time set just above makes one of the first timer ticks perform the
            // initial layout.
            _timer = new Timer(TimerCallBack, null, TimeSpan.FromMilliseconds(250), TimeSpan.FromMilliseconds(250));
        }

        base.OnAfterRender(firstRender);
    }

    private string? GetPostUrl(Post post) => !UseLinks ? null : PostProvider.GetPostLink(post);

    private void OnWindowResize(int w, int h)
    {
        _windowResizeTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Changed may be raised outside the renderer's context, so the rebuild is marshalled through
    /// InvokeAsync.
    /// </summary>
    private async void RebuildMasonryItemsSafe()
    {
        await InvokeAsync(RebuildMasonryItems);
    }

    private async void RebuildMasonryItems()
    {
        // Snapshot of the resize time this pass handles, compared again in the finally block.
        var resizeTime = _windowResizeTime;
        IsLoading = true;
        try
        {
            if (MasonryGridElement != null)
            {
                var elementBounds = await JsRuntime.InvokeAsync<BoundingClientRect>("getBoundingClientRect", MasonryGridElement);
                if (elementBounds is null)
                {
                    return;
                }

                Console.WriteLine($"Masonry recall {elementBounds.Width}");

                // One column per 200 px, clamped to 2..8. For example, a width of 1000 gives 5
                // columns and a width of 300 gives 2.
                var columnCount = Math.Min(8, Math.Max(2, (int)elementBounds.Width / 200));
                var spacing = 3;
                // Width minus the gaps, split evenly and truncated: for 1000 px and 5 columns,
                // (1000 - 12) / 5 = 197.6, so 197.
                var columnWidth = (int)((elementBounds.Width - spacing * (columnCount - 1)) / columnCount);
                var columnHeights = new int[columnCount];

                for (var i = 0; i < Posts!.Count; i++)
                {
                    var post = Posts[i];
                    if (post.Width != 0 && post.Height != 0)
                    {
                        // Picks the shortest column; on a tie the lowest index wins because only a
                        // strictly smaller height replaces it.
                        var columnIndex = 0;
                        var columnTop = columnHeights[0];
                        for (var j = 1; j < columnCount; j++)
                        {
                            if (columnHeights[j] < columnTop)
                            {
                                columnIndex = j;
                                columnTop = columnHeights[j];
                            }
                        }

                        // Adds one spacing per preceding column, so with width 197, column 2
                        // starts at 394 + 6 = 400.
                        var left = columnWidth * columnIndex;
                        // Aspect ratio clamped to [4/7, 7/4]. A 1000×500 post gives 2.0, clamped
                        // to 1.75, so its height is 197 / 1.75 = 112; a 500×2000 post clamps to
                        // 0.571, giving 344.
                        var ratio = Math.Max(4.0 / 7, Math.Min(7.0 / 4, post.Width / (float)post.Height));
                        var rowHeight = (int)(columnWidth / ratio);
                        _masonryPosition[post.Id] = new MasonryItem
                        {
                            Left = left + columnIndex * spacing,
                            Top = columnHeights[columnIndex],
                            Width = columnWidth,
                            Height = rowHeight
                        };

                        // The column grows by the item height plus one gap, so the final height
                        // includes a trailing gap.
                        columnHeights[columnIndex] += rowHeight + spacing;
                    }
                }

                MasonryGridHeight = columnHeights.Max();
            }
        }
        finally
        {
            // Clearing the resize time stops the timer from rebuilding again until the next
            // resize, even if this pass returned early; a resize during this pass stays marked.
            if (_windowResizeTime == resizeTime)
                _windowResizeTime = default;

            IsLoading = false;
            // Re-renders with the new positions and container height, even when the pass returned
            // early.
            StateHasChanged();
        }
    }

    private class MasonryItem
    {
        public int Left { get; set; }
        
        public int Top { get; set; }

        public int Width { get; set; }
        
        public int Height { get; set; }
    }

    /// <summary>
    /// Does nothing when UseLinks is false, so with links off a click neither navigates nor follows
    /// an href.
    /// </summary>
    private void NavigateToPost(Post post)
    {
        var uri = GetPostUrl(post);
        if (uri is null)
        {
            return;
        }
        NavigationManager.NavigateTo(uri);
    }

    private string CreateNewUrlWithCursor(long cursor)
    {
        return NavigationManager.ModifyQuery(query =>
        {
            query[AppQueryParameters.CursorKey] = cursor.ToString();
        });
    }

    /// <summary>
    /// Unsubscribes from both events and stops the timer, so no rebuild runs after disposal.
    /// </summary>
    public void Dispose()
    {
        RenrorixUiEvents.OnResize -= OnWindowResize;
        Posts!.Changed -= RebuildMasonryItemsSafe;
        _timer?.Dispose();
    }
}
