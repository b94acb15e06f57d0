/*
 * Fills Tags when the dialog initializes by fetching the signed-in user's tag subscriptions and
 * keeping each subscription's tag; an ApiException is caught and its Error is shown instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Auth.Common.Interfaces;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Tags;
using Microsoft.AspNetCore.Components;
using Core.Exceptions;
using Core.Extensions;
using Renrorix.Blazor.UI.Controls.Modals;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public partial class ViewTagSubscriptionsDialog: Dialog
{
    [Inject]
    public required IUserStateService UserStateService { get; set; }
    
    [Inject]
    public required ITagSubscriptionService TagSubscriptionService { get; set; }

    [Inject]
    public required NavigationManager NavigationManager { get; set; }
    
    /// <summary>
    /// Null until loaded, and stays null when there is no user or the request throws; otherwise it
    /// holds one tag per subscription, in the returned order.
    /// </summary>
    public List<Tag>? Tags { get; set; }

    protected override async Task OnInitializedAsync()
    {
        var user = UserStateService.GetUser();
        if (user != null)
        {
            try
            {
                IsLoading = true;
                var subscriptions = await TagSubscriptionService.GetAll(user.Id);
                Tags = subscriptions
                    .Select(e => e.Tag)
                    .ToList();
            }
            catch (ApiException ex)
            {
                Error = ex.Error;
            }
            finally
            {
                IsLoading = false;
                // Runs on success and failure alike, so the view re-renders with the loading flag
                // cleared.
                StateHasChanged();
            }
        }


        await base.OnInitializedAsync();
    }
}
