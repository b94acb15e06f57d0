/*
 * Loads one playlist for editing and lets its owner save changes, delete the playlist, or remove
 * single posts. OnInitializedAsync reads the playlist through the cache, copies its title,
 * description and privacy into Model, and builds PostProvider only after confirming the current
 * user owns it. Any failure there is stored in Ex. The handlers share IsLoading, Playlist and
 * Model, and each returns early when Playlist is null. Removed posts are tracked locally so the
 * list can hide them without a reload.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Playlists;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Core;
using Core.Exceptions;
using Core.Models.Auth;
using Board2.Shared.Common.Auth.Interfaces;

namespace Board2.Blazor.ClientApp.Pages.Playlists;

[Route($"/Playlist/{{PlaylistId:int}}/edit")]
public partial class PlaylistEditPage : ComponentBase
{

    [Inject] public required CacheState         CacheState         { get; set; }
    [Inject] public required IPlaylistService   PlaylistService    { get; set; }
    [Inject] public required IUserStateService  UserStateService   { get; set; }
    [Inject] public required IToastService      ToastService       { get; set; }
    [Inject] public required NavigationManager  NavigationManager  { get; set; }
    [Inject] public required IDialogService     DialogService      { get; set; }
    [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }

    [Parameter] public int? PlaylistId { get; set; }

    public bool IsLoading { get; set; }
    public Exception?           Ex     { get; set; }
    public ErrorDetails?        Error  { get; set; }

    public Playlist? Playlist { get; set; }
    public CreatePlaylistRequest? Model { get; set; }
    public PlaylistPostProvider? PostProvider { get; set; }

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        try
        {
            if (PlaylistId == null)
                return;

            var currentUser = UserStateService.User;

            // The cache key is the playlist path, so a playlist already cached under that key is
            // reused and the service is called only on a miss.
            Playlist = await CacheState.Get($"/playlist/{PlaylistId}", async () =>
                await PlaylistService.Get((int)PlaylistId, currentUser?.Id));

            if (Playlist is null)
                throw new Exception("Playlist not found");

            Model = new CreatePlaylistRequest()
            {
                Description = Playlist.Description,
                Title = Playlist.Title,
                IsPrivate = Playlist.IsPrivate,
            };

            // A null user or a different owner ends setup here, which leaves PostProvider null and
            // sets Ex to this message.
            if (currentUser == null || Playlist.UserId != currentUser.Id)
                throw new Exception("You have no permissions to edit this");

            PostProvider = new PlaylistPostProvider(ServiceScopeFactory, (int)PlaylistId, UserStateService.GetUser()?.Id);
        }
        catch (Exception ex)
        {
            // The error is kept rather than rethrown so the page can render it; the finally block
            // still clears IsLoading.
            Ex = ex;
            Console.WriteLine(ex);
        }
        finally
        {
            IsLoading = false;
        }

        await base.OnInitializedAsync();
    }

    private async Task OnSubmit()
    {
        if (Model is null || Playlist is null)
            return;

        IsLoading = true;
        try
        {
            var currentUser = UserStateService.GetUser();
            if (currentUser is null)
                return;

            // The id comes from the loaded playlist, not from the route, and the other fields come
            // from the edited Model.
            await PlaylistService.Update(new UpdatePlaylistRequest()
            {
                Id = Playlist.Id,
                Title = Model.Title,
                IsPrivate = Model.IsPrivate,
                Description = Model.Description
            }, currentUser.Id);

            ToastService.ShowInfo("Playlist was updated");

            NavigationManager.NavigateTo($"/playlist/{Playlist.Id}");
        }
        catch (ApiException ex)
        {
            // Only API errors are caught, and they are stored in Error for display; the toast and
            // navigation above run only when the update succeeds.
            Error = ex.Error;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void Delete()
    {
        if (Playlist is null)
            return;

        var user = UserStateService.GetUser();
        if (user == null)
            return;

        // The delete runs inside the dialog callback, and only on a Yes answer; any other result
        // leaves the playlist untouched.
        DialogService.OpenYesNoDialog("Are you sure?", async (result) =>
        {
            if (result == YesNoDialogResult.Yes)
            {
                IsLoading = true;
                await PlaylistService.Delete(Playlist.Id, user.Id);
                ToastService.ShowInfo("The playlist was deleted");
                NavigationManager.NavigateTo("/");
            }
        });
    }

    /// <summary>
    /// Holds the ids of posts removed during this visit. An id is added only after the server call
    /// succeeds, so a failed removal keeps the post visible.
    /// </summary>
    private readonly HashSet<int> _removedPosts = new();

    private bool IsPostRemoved(int postId) => _removedPosts.Contains(postId);

    private void GoBack()
    {
        if (Playlist is null)
            return;
        NavigationManager.NavigateTo($"/playlist/{Playlist.Id}");
    }

    private async Task DeleteItem(int postId)
    {
        if (Playlist is null)
            return;
        var currentUser = UserStateService.GetUser();
        if (currentUser is null)
            return;

        IsLoading = true;
        try
        {
            await PlaylistService.RemoveItem(new RemovePlaylistItemRequest()
            {
                PostId = postId,
                PlaylistId = Playlist.Id,
            }, currentUser.Id);
            _removedPosts.Add(postId);
            // Re-renders immediately so IsPostRemoved hides the post that was just removed.
            StateHasChanged();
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
}
