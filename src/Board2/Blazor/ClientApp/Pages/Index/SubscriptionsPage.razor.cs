/*
 * Subscriptions feed page that, during initialization, creates a subscriptions post provider for
 * the current user. After the first render, it asks the feed service to mark that user's
 * subscriptions as viewed. When no user is signed in, both steps are skipped and PostProvider
 * stays null. A separate handler opens the tag-subscriptions dialog.
 */
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using Core.Models.Auth;

namespace Board2.Blazor.ClientApp.Pages.Index;

[Route("/subscriptions")]
public partial class SubscriptionsPage : ComponentBase
{
    [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }
    [Inject] public required IUserFeedService UserFeedService { get; set; }

    public PostProviderBase PostProvider { get; set; }

    public UserShort CurrentUser { get; set; }

    protected override async Task OnInitializedAsync()
    {
        CurrentUser = UserStateService.User;
        // With no user, no provider is created, so PostProvider remains null for the markup to
        // handle.
        if (CurrentUser != null)
        {
            PostProvider = new SubscriptionsPostProvider(ServiceScopeFactory, CurrentUser.Id);
        }

        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Running only on the first render sends the viewed call once per page instance.
        if (firstRender)
        {
            try
            {
                var user = UserStateService.User;
                if (user != null)
                {
                    //Reset counter
                    await UserFeedService.MarkSubscriptionsAsViewed(user.Id);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so a failed call cannot break rendering or the base
                // call below.
                Console.WriteLine($"{nameof(SubscriptionsPage)}->{nameof(OnAfterRender)} : {ex.Message}");
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    public void ViewSubscriptions()
    {
        DialogService.Open<ViewTagSubscriptionsDialog>();
    }
}
