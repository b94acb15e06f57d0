/*
 * Renders a grid of playlist previews from a loadable items provider, with a row of sort buttons
 * above it when the provider supports sorting. On initialization the sort is read from the "pSort"
 * query parameter, checked against the enum and passed to the sortable provider before the first
 * render. Clicking a sort button writes the new sort back to the URL, updates the provider, resets
 * it and re-renders. Each item is either a link to the playlist's page or a clickable block that
 * raises PlaylistSelected, depending on SelectionMode, and Included flags previews as already
 * included.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;
using Board2.Shared.Enums;
using Board2.Shared.Models.Playlists;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Shared.Components.Playlists
{
    public class PlaylistsGrid : ComponentBase
    {
        [Inject]
        public NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Required because BuildRenderTree reads its Items directly on every render.
        /// </summary>
        [Parameter, EditorRequired]
        public ILoadableItemsProvider<Playlist> Provider { get; set; }

        /// <summary>
        /// Ids of playlists to flag as already included on their previews; null flags none.
        /// </summary>
        [Parameter]
        public HashSet<int>? Included { get; set; }

        [Parameter]
        public bool LoadOnScroll { get; set; }

        [Parameter]
        public RenderFragment? NoContent { get; set; }

        [Parameter]
        public PlaylistsGridSelectionMode SelectionMode { get; set; } = PlaylistsGridSelectionMode.Link;

        [Parameter]
        public EventCallback<Playlist> PlaylistSelected { get; set; }

        /// <summary>
        /// The order of this array is the order in which the sort buttons appear.
        /// </summary>
        public PlaylistSortBy[] AvailableSorts = new[]
        {
            PlaylistSortBy.LastUpdated,
            PlaylistSortBy.TopRated,
            PlaylistSortBy.MostFollowed,
            PlaylistSortBy.All
        };

        /// <summary>
        /// Starts as LastUpdated and is replaced in OnInitialized by a valid value from the query
        /// string.
        /// </summary>
        public PlaylistSortBy PlaylistSortBy { get; set; } = PlaylistSortBy.LastUpdated;

        /// <summary>
        /// Query string key that holds the sort as its integer enum value, both when read in
        /// OnInitialized and when written in ChangeSort.
        /// </summary>
        private const string PlaylistSortByKey = "pSort";

        /// <summary>
        /// Added as a valueless attribute to this component's own elements so that its scoped
        /// styles match them.
        /// </summary>
        private const string CssScope = "b-0rzurf1jvl";

        /// <summary>
        /// The sort bar and the query-string sort apply only when the provider is this sortable
        /// type.
        /// </summary>
        public bool IsSortableProvider => Provider is PlaylistSortableItemsProvider;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Providers that cannot sort get the items grid alone, with no sort buttons.
            if (IsSortableProvider)
            {
                builder.OpenComponent<ScrollbarContainer>(0);
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(sortsBuilder =>
                {
                    sortsBuilder.OpenElement(2, "div");
                    sortsBuilder.AddAttribute(3, "class", "flex ml-4 mb-8");
                    sortsBuilder.AddAttribute(4, CssScope);

                    foreach (var sortType in AvailableSorts)
                    {
                        sortsBuilder.OpenComponent<AppButton>(5);
                        // The button for the current sort is shown as primary and all others as
                        // secondary.
                        sortsBuilder.AddAttribute(6, "Style", sortType == PlaylistSortBy ? AppButtonStyle.Primary : AppButtonStyle.Secondary);
                        sortsBuilder.AddAttribute(7, "InnerClass", "app-page-nav-button mr-8");
                        sortsBuilder.AddAttribute(8, "Text", GetSortTitle(sortType));
                        // The foreach variable is new on each iteration, so each button's lambda
                        // captures its own sort value.
                        sortsBuilder.AddAttribute(9, "Click", EventCallback.Factory.Create(this, () => ChangeSort(sortType)));
                        sortsBuilder.CloseComponent();
                    }

                    sortsBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<LoadableItems<Playlist>>(10);
            builder.AddAttribute(11, "Provider", Provider);
            builder.AddAttribute(12, "LoadOnScroll", LoadOnScroll);
            // A fragment is always passed, and it is empty when NoContent is null.
            builder.AddAttribute(13, "NoContent", (RenderFragment)(noContentBuilder =>
            {
                if (NoContent != null)
                {
                    noContentBuilder.AddContent(14, NoContent);
                }
            }));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(itemsBuilder =>
            {
                itemsBuilder.OpenElement(16, "div");
                itemsBuilder.AddAttribute(17, "class", "container b-anim-appearance");
                itemsBuilder.AddAttribute(18, CssScope);

                // Items is read again on each render, so after Provider.Reset in ChangeSort the
                // grid shows the provider's new contents.
                foreach (var playlist in Provider.Items)
                {
                    // Link mode navigates through the href, and Select mode raises
                    // PlaylistSelected instead.
                    if (SelectionMode == PlaylistsGridSelectionMode.Link)
                    {
                        itemsBuilder.OpenElement(19, "a");
                        itemsBuilder.AddAttribute(20, "class", "item");
                        itemsBuilder.AddAttribute(21, "href", UrlHelper.GetUrl(playlist));
                        itemsBuilder.AddAttribute(22, "style", "text-decoration: none");
                        itemsBuilder.AddAttribute(23, CssScope);
                        itemsBuilder.OpenComponent<PlaylistPreview2>(24);
                        itemsBuilder.AddAttribute(25, "AlreadyIncluded", IsIncluded(playlist.Id));
                        itemsBuilder.AddAttribute(26, "Playlist", playlist);
                        itemsBuilder.CloseComponent();
                        itemsBuilder.CloseElement();
                    }
                    else
                    {
                        itemsBuilder.OpenElement(27, "div");
                        itemsBuilder.AddAttribute(28, "class", "item");
                        // Each block's callback captures the playlist from its own iteration, so
                        // the clicked item is the one passed to PlaylistSelected.
                        itemsBuilder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PlaylistSelected.InvokeAsync(playlist)));
                        itemsBuilder.AddAttribute(30, CssScope);
                        itemsBuilder.OpenComponent<PlaylistPreview2>(31);
                        itemsBuilder.AddAttribute(32, "AlreadyIncluded", IsIncluded(playlist.Id));
                        itemsBuilder.AddAttribute(33, "Playlist", playlist);
                        itemsBuilder.CloseComponent();
                        itemsBuilder.CloseElement();
                    }
                }

                itemsBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            if (IsSortableProvider)
            {
                // A missing or non-integer value leaves the default sort in place.
                if (NavigationManager.TryGetQueryString<int>(PlaylistSortByKey, out int queryValue))
                {
                    var sortType = (PlaylistSortBy)queryValue;
                    // Rejects integers outside the enum, such as a hand-edited pSort, so the
                    // provider never receives an undefined sort.
                    if (Enum.IsDefined(sortType))
                    {
                        PlaylistSortBy = sortType;
                    }
                }

                // This runs before the first render, so the provider already has the sort when the
                // LoadableItems child is created.
                if (Provider is PlaylistSortableItemsProvider sortableProvider)
                {
                    sortableProvider.SortBy = PlaylistSortBy;
                }
            }

            base.OnInitialized();
        }

        private bool IsIncluded(int playlistId)
        {
            if (Included == null)
            {
                return false;
            }

            return Included.Contains(playlistId);
        }

        private async void ChangeSort(PlaylistSortBy newSort)
        {
            // Clicking the sort that is already active does nothing, so no navigation or reload
            // happens.
            if (newSort == PlaylistSortBy)
            {
                return;
            }

            this.PlaylistSortBy = newSort;

            // Puts the sort into the URL so that a reload or a shared link restores it through
            // OnInitialized.
            NavigationManager.NavigateTo(NavigationManager.GetUriWithQueryParameter(PlaylistSortByKey, (int)newSort));

            if (Provider is PlaylistSortableItemsProvider sortableProvider)
            {
                sortableProvider.SortBy = PlaylistSortBy;

                // Runs the reset on the component's dispatcher, then StateHasChanged re-renders
                // with the reloaded items.
                await InvokeAsync(async () =>
                {
                    await Provider.Reset();
                    this.StateHasChanged();
                });
            }
        }

        /// <summary>
        /// Gives the label for a sort button; any value not listed gets an empty label.
        /// </summary>
        public string GetSortTitle(PlaylistSortBy sort)
        {
            switch (sort)
            {
                case PlaylistSortBy.LastUpdated: return "Last updated";
                case PlaylistSortBy.TopRated: return "Top rated";
                case PlaylistSortBy.MostFollowed: return "Most followed";
                case PlaylistSortBy.All: return "All";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Link renders each item as an anchor to its page, and Select renders a clickable block
        /// that raises PlaylistSelected.
        /// </summary>
        public enum PlaylistsGridSelectionMode
        {
            Link,
            Select
        }
    }
}
