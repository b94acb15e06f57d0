/*
 * Route component for /bookmarks that reads the signed-in user's id once during initialization.
 * UserId stays null when no user is signed in.
 */
using Board2.Blazor.ClientApp.Pages.Profile.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Pages.Index;

[Route("/bookmarks")]
public partial class Bookmarks : ComponentBase
{
    [Inject] public required IUserStateService UserStateService { get; set; }
    public int? UserId { get; set; }

    protected override void OnInitialized()
    {
        UserId = UserStateService.GetUser()?.Id;

        base.OnInitialized();
    }
}
