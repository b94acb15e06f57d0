/*
 * Admin page that lists contact requests and filters them by processed state. A radio group bound
 * to Type drives the filter: its setter maps the choice to the provider's Status, resets the
 * provider and re-renders. OnInitialized must run first, because the Type setter dereferences
 * Provider. MarkAsProcessed updates one request through the service and reports the result with a
 * toast.
 */
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Blazor.ClientApp.Services.ItemProviders.Other;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Users;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using CoreUtils.Extensions;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Pages.Admin;

[Authorize(Roles = "Admin")]
[Route("/admin/contact-requests")]
[Layout(typeof(AdminLayout))]
public partial class AdminContactRequests : ComponentBase
{
    #region Properties

    [Inject] public IContactService ContactService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    public bool IsLoading { get; set; }
    public ContactRequestLoadableItemsProvider Provider { get; set; } = null!;

    #endregion


    #region Filters

    private bool? _type;

    public bool? Type
    {
        get => _type;
        set
        {
            // The radio filters the list: null all, true processed, false not processed.
            _type = value;
            // For example, false gives ContactUsRequestStatus.None, true gives Processed, and null
            // clears the status filter.
            Provider.Status = value is { } processed ? (processed ? ContactUsRequestStatus.Processed : ContactUsRequestStatus.None) : null;
            Reload();
        }
    }

    /// <summary>
    /// This is async void so the synchronous setter can start it without awaiting. Reset errors go
    /// to a toast, and StateHasChanged still runs afterwards.
    /// </summary>
    private async void Reload()
    {
        try { await Provider.Reset(); }
        catch (Exception ex) { ToastService.ShowError(ex); }
        StateHasChanged();
    }

    #endregion

    #region List

    protected override void OnInitialized()
    {
        // The provider starts with status None, as the radio's "Non processed" below.
        Provider = new ContactRequestLoadableItemsProvider(ContactService)
        {
            Status = ContactUsRequestStatus.None
        };

        // The backing field is assigned directly, so the setter's Reset is skipped while the
        // component is still initializing.
        _type = false;
        base.OnInitialized();
    }

    private async Task MarkAsProcessed(ContactRequest request)
    {
        // The finally block clears IsLoading whether the service call succeeds or throws.
        IsLoading = true;
        try
        {
            await ContactService.ChangeIsProcessed(request.Id, true);
            ToastService.ShowInfo("Done");
        }
        catch(Exception ex)
        {
            ToastService.ShowError(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// The option values match the mapping in the Type setter.
    /// </summary>
    public List<AppRadioGroupItem<bool?>> Types { get; set; } =
    new()
    {
        new()
        {
            Title = "All",
            Value = null
        },
        new()
        {
            Title = "Processed",
            Value = true
        },
        new()
        {
            Title = "Non processed",
            Value = false
        }
    };

    #endregion
}
