/*
 * Lets a signed-in user edit their list of external links. On init it reads the user from state;
 * without one it sends them to authentication and renders an empty container. Otherwise it loads
 * the URL array via UserDataService. ExternalLinkGroup in edit mode reports every change, which
 * replaces Urls and reveals a save button. Save writes the whole array with SetUrls, hides the
 * button and shows a toast.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Headers;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Board2.Shared.Models.Abstract;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

[Authorize]
[Layout(typeof(EmptyLayout))]
[Route("/account/settings/links")]
public class ChangeLinksPage : ComponentBase
{
    [Inject]
    public required IUserStateService UserStateService { get; set; }

    [Inject]
    public required IUserDataService UserDataService { get; set; }

    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }

    /// <summary>
    /// Set once during init and used only to decide whether the editor is rendered.
    /// </summary>
    public User User { get; set; }

    /// <summary>
    /// Holds the whole link list and may be null when the loaded data has none. Each change from
    /// the editor replaces it.
    /// </summary>
    string[] Urls { get; set; }

    /// <summary>
    /// Becomes true on any edit and false only after a successful save.
    /// </summary>
    bool CanSave { get; set; }

    public bool IsLoading { get; set; }

    protected override async Task OnInitializedAsync()
    {
        User = UserStateService.GetUser();

        if (User == null)
        {
            // User stays null here, so the render below emits only the header and empty
            // containers.
            NavigationManager.NavigateToAuth();
        }
        else
        {
            var userResult = await UserDataService.Get(User.Id);

            // Data being null leaves Urls null, and the editor receives null links.
            Urls = userResult.Data?.Urls;
        }

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// The editor sends the complete array, not a single change, so the field is replaced as a
    /// whole.
    /// </summary>
    private void LinksChanged(string[] links)
    {
        Urls = links;
        CanSave = true;
    }

    async Task Save()
    {
        // Reads the user from state again rather than using the User field.
        var user = UserStateService.GetUser();
        if (user is null)
        {
            return;
        }

        IsLoading = true;

        try
        {
            // Sends the full current array, so the stored list becomes exactly what the editor
            // holds.
            await UserDataService.SetUrls(user.Id, Urls);
            // Cleared only after the call succeeds, so a failed save keeps the button visible for
            // another try.
            CanSave = false;
            ToastService.ShowInfo("Links was updated");
        }
        catch (Exception e)
        {
            // Any exception type is turned into an error toast, and the unsaved links stay in
            // Urls.
            ToastService.ShowError(e);
        }
        finally
        {
            IsLoading = false;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "header");
        builder.AddAttribute(1, "class", "app-header large");
        builder.AddAttribute(2, "b-1cmadgpha6");
        builder.OpenComponent<BackHeader>(3);
        builder.AddAttribute(4, "Title", "Links");
        builder.AddAttribute(5, "BackUrl", "/account");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");
        builder.OpenElement(7, "main");
        builder.AddAttribute(8, "class", "app-main large");
        builder.AddAttribute(9, "b-1cmadgpha6");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "container");
        builder.AddAttribute(12, "b-1cmadgpha6");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "root");
        builder.AddAttribute(15, "b-1cmadgpha6");

        if (User != null)
        {
            builder.OpenComponent<ExternalLinkGroup>(16);
            builder.AddAttribute(17, "Links", Urls);
            builder.AddAttribute(18, "IsEditMode", true);
            builder.AddAttribute(19, "Changed", EventCallback.Factory.Create<string[]>(this, LinksChanged));
            builder.CloseComponent();

            // The save button appears only after an edit and disappears after a successful save.
            if (CanSave)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "center-container");
                builder.AddAttribute(22, "b-1cmadgpha6");
                builder.OpenComponent<AppButton>(23);
                builder.AddAttribute(24, "Click", EventCallback.Factory.Create(this, Save));
                builder.AddAttribute(25, "Text", "Save Changes");
                builder.AddAttribute(26, "IsLoading", IsLoading);
                builder.AddAttribute(27, "InnerClass", "b-button_small mt-12");
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
