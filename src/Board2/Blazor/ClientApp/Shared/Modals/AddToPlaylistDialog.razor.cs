/*
 * Shows a dialog that lets the signed-in user add the post whose id arrives as Data to one of
 * their own playlists, or switch to creating a new playlist instead. On init it builds a playlist
 * provider for the current user and that post. The rendered PlaylistsGrid takes its items from
 * that provider and calls AddToPlaylist when a playlist is picked. The inherited IsLoading flag is
 * shared by AddToPlaylist and the create button, so a second pick while an add is running is
 * ignored.
 */
using System;
using System.Threading.Tasks;
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Blazor.ClientApp.Services.ItemProviders.Playlists;
using Board2.Blazor.ClientApp.Shared.Components.Playlists;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Playlists;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Models.Toast;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals
{
    /// <summary>
    /// Data is the int id of the post being added; IsLoading, Data and Close come from the
    /// DialogWithData base.
    /// </summary>
    public class AddToPlaylistDialog : DialogWithData<int>
    {
        /// <summary>
        /// Added as a bare attribute to each element built in code, matching the attribute written
        /// inline in the markup strings, so the dialog's scoped styles reach both kinds of element.
        /// </summary>
        private const string CssScope = "b-f1eaao9ny6";

        [Inject] public required IPlaylistService PlaylistService { get; set; }
        [Inject] public required IPlaylistSearchService PlaylistSearchService { get; set; }
        [Inject] public required IDialogService DialogService { get; set; }
        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required IToastService ToastService { get; set; }

        /// <summary>
        /// Stays null when no user is signed in, and then the content area renders with no grid in
        /// it.
        /// </summary>
        private AddToPlaylistLoadableItemsProvider? Provider { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var user = UserStateService.GetUser();
            if (user == null) return;

            // Built once per dialog; BuildRenderTree hands this same instance to the grid, both as
            // its item source and for its Included value.
            Provider = new AddToPlaylistLoadableItemsProvider(
                PlaylistService,
                PlaylistSearchService,
                user.Id,
                Data
            );
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Closes this dialog before opening the create dialog, so only one of the two is on
        /// screen; the post id is passed on, and CreatePlaylistDialog sends it as the PostId of its
        /// request.
        /// </summary>
        public void CreatePlaylist()
        {
            Close();
            DialogService.Open<CreatePlaylistDialog, int>(Data);
        }

        /// <summary>
        /// Called through the grid's PlaylistSelected callback. The IsLoading guard drops picks
        /// made while an earlier add is still running, and finally clears the flag on every path,
        /// including the early return when no user is signed in.
        /// </summary>
        public async Task AddToPlaylist(Playlist playlist)
        {
            if (IsLoading) return;
            IsLoading = true;
            try
            {
                var user = UserStateService.GetUser();
                if (user == null) return;

                // On success a toast links to the chosen playlist and the dialog closes; on any
                // exception the dialog stays open and the error is shown as a toast instead.
                await PlaylistService.AddItem(Data, playlist.Id, user.Id, true);

                ToastService.Show(new ToastData(ToastData.DefaultTime)
                {
                    Text = $"Post was added",
                    LinkText = "VIEW",
                    LinkUrl = $"/playlist/{playlist.Id}"
                });

                Close();
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Sequence numbers are fixed literals the renderer uses to match frames between renders,
        /// so each must stay unique and unchanged when editing, including inside the conditional
        /// block.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"b-dialog-header\" b-f1eaao9ny6>Add to playlist</div>\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "b-dialog-content scrollbar");
            builder.AddAttribute(3, CssScope);
            if (Provider != null)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "style", "margin-left: -6px; margin-right: -6px");
                builder.AddAttribute(6, CssScope);

                // The grid runs in Select mode and reports the chosen playlist through
                // PlaylistSelected; NoContent supplies the text shown for an empty list.
                builder.OpenComponent<PlaylistsGrid>(7);
                builder.AddAttribute(8, "SelectionMode", PlaylistsGrid.PlaylistsGridSelectionMode.Select);
                builder.AddAttribute(9, "PlaylistSelected", EventCallback.Factory.Create<Playlist>(this, AddToPlaylist));
                builder.AddAttribute(10, "Included", Provider.Included);
                builder.AddAttribute(11, "Provider", (ILoadableItemsProvider<Playlist>)Provider);
                builder.AddAttribute(12, "NoContent", (RenderFragment)(content =>
                    content.AddMarkupContent(13,
                        "<div class=\"center-container\" style=\"height: 150px\" b-f1eaao9ny6><span class=\"b-text-secondary\" b-f1eaao9ny6>You have no playlists</span></div>")));
                builder.CloseComponent();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(14, "\n<div class=\"divider\" b-f1eaao9ny6></div>\n");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "b-dialog-actions");
            builder.AddAttribute(17, CssScope);

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "center-container create-container");
            builder.AddAttribute(20, CssScope);
            builder.OpenComponent<AppButton>(21);
            // Passing IsLoading makes the create button show that an add is in progress.
            builder.AddAttribute(22, "IsLoading", IsLoading);
            builder.AddAttribute(23, "InnerClass", "b-button_small");
            builder.AddAttribute(24, "Click", EventCallback.Factory.Create(this, CreatePlaylist));
            builder.AddAttribute(25, "Text", "Create playlist");
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(26, "\n    ");

            builder.OpenComponent<AppIconButton>(27);
            builder.AddAttribute(28, "CssClass", "b-card_row-arrow");
            builder.AddAttribute(29, "Icon", "close");
            builder.AddAttribute(30, "Click", EventCallback.Factory.Create(this, Close));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
