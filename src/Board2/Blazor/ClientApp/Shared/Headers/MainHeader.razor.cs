/*
 * Renders the app's top header: two menu buttons, the site-title link to the home page, an admin
 * link for admins, a theme toggle, a tag-search button and an avatar button. The theme flag is
 * read from application storage on initialization and saved back on each toggle. The current user
 * comes from the user-state service, which pushes later changes through UserChanged. The header
 * uses that user to decide whether to show the admin link and what the avatar click does. The
 * subscription is removed in Dispose.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Settings;
using Core.Models.Auth;
using LibApplicationStorage.Common;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Shared.Headers;

public class MainHeader : ComponentBase, IDisposable
{
    private const string ScopeId = "b-zwgtgvhwhu";

    [Inject] public required IDialogService DialogService { get; set; }
    [Inject] public required ClientAppSettings AppSettings { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required RenrorixUiEvents RenrorixUiEvents { get; set; }
    [Inject] public required AppUiEvents AppUiEvents { get; set; }
    [Inject] public required IApplicationStorage ApplicationStorage { get; set; }

    public User? User { get; set; }

    /// <summary>
    /// Selects between the wb_sunny and nightlight_round icons. It is read from storage once and
    /// then flipped by each theme click.
    /// </summary>
    public bool IsLightTheme { get; set; }

    private async Task ChangeTheme()
    {
        // The flag flips before the save is awaited, so the re-render after the synchronous part
        // of the click already shows the new icon.
        this.IsLightTheme = !this.IsLightTheme;
        await this.ApplicationStorage.Save(AppApplicationStorageFields.IsLightTheme, this.IsLightTheme, true);
    }

    private void OnAvatarClick()
    {
        // A signed-out visitor is routed by NavigateToAuth, and the method returns before the
        // account dialog can open.
        if (this.User == null)
        {
            this.NavigationManager.NavigateToAuth();
            return;
        }

        this.DialogService.Open<AccountModal>();
    }

    protected override async Task OnInitializedAsync()
    {
        // If this read does not finish synchronously, a first render happens with IsLightTheme
        // false and User still null. That render shows the nightlight_round icon and no admin link
        // until initialization completes.
        this.IsLightTheme = await this.ApplicationStorage.Get<bool>(AppApplicationStorageFields.IsLightTheme);
        this.UserStateService.UserChanged += this.OnUserChanged;
        this.User = this.UserStateService.GetUser();
        await base.OnInitializedAsync();
    }

    private void OpenTagSearch()
    {
        // The first argument is null. The callback receives the chosen tag and navigates to the
        // URL that UrlHelper builds for it.
        this.DialogService.OpenTagSearch(null, tag =>
        {
            this.NavigationManager.NavigateTo(UrlHelper.GetUrl(tag));
        });
    }

    private void OnUserChanged(User? user)
    {
        this.User = user;
        // Re-rendering updates the admin link and the avatar-click behaviour for the new user.
        this.StateHasChanged();
    }

    public void Dispose()
    {
        // Pairs with the subscription in OnInitializedAsync. Without it the service would keep
        // calling a disposed header.
        this.UserStateService.UserChanged -= this.OnUserChanged;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "header-container");
        builder.AddAttribute(2, ScopeId);

        builder.OpenComponent<AppIconButton>(3);
        builder.AddAttribute(4, "Icon", "menu");
        builder.AddAttribute(5, "CssClass", "mr-12 desktop-hide");
        // With this header as the receiver, the header re-renders after the menu notification
        // runs. The desktop-hide and desktop-show classes decide which of the two menu buttons
        // shows.
        builder.AddAttribute(6, "Click", EventCallback.Factory.Create(this, this.RenrorixUiEvents.NotifyMainMenu));
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\n    ");

        builder.OpenComponent<AppIconButton>(8);
        builder.AddAttribute(9, "Icon", "menu");
        builder.AddAttribute(10, "CssClass", "mr-12 desktop-show");
        builder.AddAttribute(11, "Click", EventCallback.Factory.Create(this, this.RenrorixUiEvents.NotifyMainWide));
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n    ");

        builder.OpenElement(13, "a");
        builder.AddAttribute(14, "href", "/");
        builder.AddAttribute(15, "class", "site-name");
        builder.AddAttribute(16, ScopeId);
        builder.AddContent(17, this.AppSettings.SiteTitle);
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n    <div class=\"empty-space\" b-zwgtgvhwhu></div>");

        // Only a signed-in user whose Role is Admin gets the settings link. It is fixed markup, so
        // nothing in it changes between renders.
        if (this.User != null && this.User.Role == UserRole.Admin)
        {
            builder.AddMarkupContent(19,
                "<a class=\"b-button-header b-hover\" href=\"/admin\" b-zwgtgvhwhu><span class=\"material-icons\" translate=\"no\" b-zwgtgvhwhu>settings</span></a>");
        }

        builder.OpenElement(20, "button");
        builder.AddAttribute(21, "class", "b-button-header b-hover");
        builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.ChangeTheme));
        builder.AddAttribute(23, ScopeId);
        // Each branch has its own sequence number (24 or 25), so a theme flip makes the diff
        // replace one icon frame with the other.
        if (this.IsLightTheme)
        {
            builder.AddMarkupContent(24, "<span class=\"material-icons\" translate=\"no\" b-zwgtgvhwhu>wb_sunny</span>");
        }
        else
        {
            builder.AddMarkupContent(25, "<span class=\"material-icons\" translate=\"no\" b-zwgtgvhwhu>nightlight_round</span>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(26, "\n    ");

        builder.OpenElement(27, "button");
        builder.AddAttribute(28, "class", "b-button-header b-hover");
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OpenTagSearch));
        builder.AddAttribute(30, ScopeId);
        builder.AddMarkupContent(31, "<span class=\"material-icons\" translate=\"no\" b-zwgtgvhwhu>search</span>");
        builder.CloseElement();
        builder.AddMarkupContent(32, "\n    ");

        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "class", "b-button-header b-hover");
        builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnAvatarClick));
        builder.AddAttribute(36, ScopeId);
        // Only Size and ShowAttributes are passed here. LoginUserAvatar subscribes to the same
        // service itself, so it follows user changes without receiving User.
        builder.OpenComponent<LoginUserAvatar>(37);
        builder.AddAttribute(38, "Size", 32);
        builder.AddAttribute(39, "ShowAttributes", true);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }
}
