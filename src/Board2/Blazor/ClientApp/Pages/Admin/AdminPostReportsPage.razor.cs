/*
 * Admin page over post reports, backed by a provider that starts filtered to status None.
 * ChangeStatus switches the provider's filter, resets it and re-renders. SetStatus changes one
 * report through the service and reports success or failure with a toast.
 */
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Blazor.ClientApp.Shared;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.Posts;
using Board2.Blazor.ClientApp.Shared.Components.Users;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using CoreUtils.Extensions;
using Renrorix.Blazor.UI.Controls;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Pages.Admin;

[Authorize(Roles = "Admin")]
[Route("/admin/post-reports")]
[Layout(typeof(AdminLayout))]
public partial class AdminPostReportsPage : ComponentBase
{
    [Inject] public required IPostReportService PostReportService { get; set; }
    [Inject] public required IPostFileResolver FileResolver { get; set; }
    [Inject] public required IToastService ToastService { get; set; }
    public PostReportItemsProvider Provider { get; set; } = null!;

    protected override void OnInitialized()
    {
        Provider = new PostReportItemsProvider(PostReportService)
        {
            Status = PostReportStatus.None
        };

        base.OnInitialized();
    }

    /// <summary>
    /// This is async void, so callers cannot await it. Exceptions are caught and shown as a toast
    /// instead of propagating.
    /// </summary>
    public async void SetStatus(int reportId, PostReportStatus status)
    {
        try
        {
            await PostReportService.SetStatus(reportId, status);
            ToastService.ShowInfo("Done");
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
    }

    private async void ChangeStatus(PostReportStatus? status)
    {
        // Returns early if this is called before OnInitialized has created the provider.
        if (Provider == null)
            return;

        Provider.Status = status;
        await Provider.Reset();
        // The re-render is requested explicitly after the awaited reset completes inside this
        // async void handler.
        StateHasChanged();
    }
}
