/*
 * Home page component that builds its search filter from the current URL and reads a stored
 * "hide_promo" flag to decide whether to show the promo. It also creates one post provider that
 * uses the injected scope factory. Closing the promo saves the flag, so later visits start with
 * the promo hidden. Filter changes only replace the current search model.
 */
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Settings;
using LibApplicationStorage.Common;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Pages.Index;

[Route("/")]
public partial class Root : ComponentBase
{
    [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required IApplicationStorage ApplicationStorage { get; set; }
    [Inject] public required ClientAppSettings ClientAppSettings { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }

    public SearchPostsRequest CurrentSearchModel { get; set; }

    public PostGridWithSearch PostGridWithSearchComponent { get; set; }

    public HomePostProvider PostProvider { get; set; }

    public bool? ShowPromo { get; set; }

    protected override async Task OnInitializedAsync()
    {
        CurrentSearchModel = SearchPostsRequest.ParseFromUrl(NavigationManager.Uri);

        //Promo
        var promoClosed = await ApplicationStorage.Get<bool>("hide_promo");
        // ShowPromo stays null until the stored flag has been read. It then holds the inverse of
        // that flag.
        ShowPromo = !promoClosed;

        PostProvider = new HomePostProvider(ServiceScopeFactory);

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The method is async void, so the renderer cannot await it. The explicit StateHasChanged is
    /// what re-renders the page once the save has finished.
    /// </summary>
    public async void ClosePromo()
    {
        await ApplicationStorage.Save("hide_promo", true, true);
        ShowPromo = false;
        StateHasChanged();
    }

    /// <summary>
    /// Only stores the new filter. Nothing is reloaded here.
    /// </summary>
    private void OnFilterChanged(SearchPostsRequest searchRequest)
    {
        CurrentSearchModel = searchRequest;
    }
}
