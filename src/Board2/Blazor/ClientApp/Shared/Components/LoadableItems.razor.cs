/*
 * Renders a paged item list around a provider that holds the items, a loading flag and a
 * can-load-more flag. The first page is fetched on initialization through the shared cache and
 * handed to the provider's Init. Later pages come from the Load more button or, when LoadOnScroll
 * is set, from the UI bottom-scroll event. Any load failure is kept and shown as a page error,
 * which also hides the empty-state content and the Load more button.
 */
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Core.Models.Range;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Services;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class LoadableItems<TItem> : ComponentBase, IDisposable
{
    [EditorRequired]
    [Parameter]
    public ILoadableItemsProvider<TItem> Provider { get; set; } = null!;

    [Parameter]
    public RenderFragment? ChildContent { get; set; }
    
    [Parameter]
    public bool LoadOnScroll { get; set; }

    /// <summary>
    /// Shown when no elements
    /// </summary>
    [Parameter]
    public RenderFragment? NoContent { get; set; }

    [Inject]
    public CacheState CacheState { get; set; } = null!;
    
    [Inject]
    public RenrorixUiEvents RenrorixUiEvents { get; set; } = null!;

    /// <summary>
    /// Once set, this is never cleared here, so after one failure the component keeps showing the
    /// error and offers no further loading.
    /// </summary>
    private Exception? Ex { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);

        // NoContent appears only after loading has finished with zero items and no error.
        if (!Provider.IsLoading && Provider.Items.Count == 0 && Ex is null)
        {
            builder.AddContent(1, NoContent);
        }

        if (Ex is not null)
        {
            builder.OpenComponent<PageError>(2);
            builder.AddAttribute(3, "Exception", Ex);
            builder.CloseComponent();
        }

        if (Provider.CanLoadMore && Ex is null)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "center-container m-12");
            builder.OpenComponent<AppButton>(6);
            builder.AddAttribute(7, "InnerClass", "b-button_small");
            builder.AddAttribute(8, "IsLoading", Provider.IsLoading);
            builder.AddAttribute(9, "Text", "Load more");
            builder.AddAttribute(10, "Click", EventCallback.Factory.Create(this, LoadMore));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Removing before adding keeps exactly one handler attached even if this runs again for
        // the same instance.
        if (LoadOnScroll)
        {
            RenrorixUiEvents.OnBottomScroll -= OnBottomScroll;
            RenrorixUiEvents.OnBottomScroll += OnBottomScroll;
        }

        // A provider that is already loading is left alone, so the cached first load is not
        // started twice.
        if (Provider.IsLoading)
        {
            return;
        }

        try
        {
            // The first page is cached under a key built from the item type and the provider type,
            // so lists of different providers keep their own entries.
            var response = await CacheState.Get("/loadable_" + typeof(TItem).Name + "_" + Provider.GetType().Name,
                async () => await Provider.LoadMore());
            
            if (response != null)
            {
                // Init receives the first page whether it came from the cache or from the LoadMore
                // call the cache just made.
                Provider.Init(response);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            Ex = e;
        }
        
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Both the button and the scroll event call this; the IsLoading guard drops a request while
    /// another is in flight.
    /// </summary>
    private async Task LoadMore()
    {
        if (Provider.IsLoading)
        {
            return;
        }
        try
        {
            await Provider.LoadMore();
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            Ex = e;
        }
    }

    /// <summary>
    /// Called from a UI event, not a Blazor EventCallback. InvokeAsync moves the work onto the
    /// renderer's context, and StateHasChanged is needed because nothing re-renders automatically.
    /// </summary>
    private async void OnBottomScroll()
    {
        await InvokeAsync(async () =>  {
            await LoadMore();
            StateHasChanged();
        });
    }

    /// <summary>
    /// Detaches the scroll handler so the event source no longer holds this component.
    /// </summary>
    public void Dispose()
    {
        RenrorixUiEvents.OnBottomScroll -= OnBottomScroll;
    }
}
