/*
 * Renders the signed-in user's account settings page at /account and handles its actions.
 * OnInitializedAsync loads the user record and, separately, the email address through the account
 * service. BuildRenderTree then reads User, Email and Ex to draw either an error panel or three
 * cards of rows. Most rows link to sub-pages under /account/settings. The avatar, background,
 * sign-out and delete rows instead call this component's own methods, which open dialogs or sign
 * out and navigate home.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Pages.Account.Dialogs;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Headers;
using Board2.Blazor.ClientApp.Shared.Layouts;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Pages.Account.Settings
{
    [Authorize]
    [Layout(typeof(EmptyLayout))]
    [Route("/account")]
    public class Account : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute on every element built with OpenElement. The same
        /// attribute name is also written literally inside every raw markup string in this class,
        /// so the two must be changed together.
        /// </summary>
        private const string CssScope = "b-gkj157gr9n";
        /// <summary>
        /// Chevron shown at the end of each navigable row. Because it is inserted as raw markup,
        /// the scope attribute has to be part of the string rather than added with AddAttribute.
        /// </summary>
        private const string ArrowMarkup = "<span class=\"b-card_row-arrow material-icons\" translate=\"no\" b-gkj157gr9n>chevron_right</span>";

        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required IUserDataService UserDataService { get; set; }
        [Inject] public required IDialogService DialogService { get; set; }
        [Inject] public required IToastService ToastService { get; set; }
        [Inject] public required IAccountService AccountService { get; set; }
        [Inject] public required NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Stays null when the state service has no current user. In that case the profile, avatar
        /// and background rows are not rendered, and the display name, user name, description and
        /// links rows show empty values.
        /// </summary>
        public User? User { get; set; }
        /// <summary>
        /// Filled by a separate call whose failure is only logged, so the Email row can render
        /// empty while the rest of the page still works.
        /// </summary>
        public string? Email { get; set; }
        /// <summary>
        /// Set when loading the user throws. When it is non-null, the render shows PageError with a
        /// reload option in place of every settings card.
        /// </summary>
        public Exception? Ex { get; set; }

        public void OnAvatarClick()
        {
            // Passes the user held by the state service rather than the loaded User, so this click
            // does not wait on the account load.
            DialogService.ChangeAvatar(UserStateService.GetUser());
        }

        public void OnBgClick()
        {
            // Ignores the click until User has been loaded, since the background dialog is given
            // the full loaded record.
            if (User == null) return;
            DialogService.ChangeProfileBackground(User);
        }

        protected override async Task OnInitializedAsync()
        {
            // The email lookup has its own try, so a failure there is written to the console and
            // leaves Email null. A failure in GetUser or GetById is stored in Ex and switches the
            // page to its error view. Both lookups use the id from the state service, and with no
            // signed-in user neither call is made.
            try
            {
                var currentUser = UserStateService.GetUser();
                if (currentUser != null)
                {
                    User = await AccountService.GetById(currentUser.Id);
                    try
                    {
                        Email = await AccountService.GetUserEmail(currentUser.Id);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"{nameof(Account)}->{nameof(AccountService.GetUserEmail)} : {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Ex = ex;
            }

            await base.OnInitializedAsync();
        }

        public async Task SignOut()
        {
            // Awaits the sign-out before navigating, so home is reached only after the state
            // service has finished. NavigateTo with both flags false does in-app navigation and
            // adds a history entry.
            await UserStateService.SignOut();
            NavigationManager.NavigateTo("/", false, false);
        }


        public void DeleteAccount()
        {
            // Does nothing before User is loaded. The dialog opens with a light background and
            // default size, and its callback receives a boolean. Only true leads to sign-out, an
            // info toast and navigation home; false leaves the page as it is.
            if (User == null) return;
            
            DialogService.Open<DeleteAccountDialog, bool>(async result =>
            {
                if (result)
                {
                    await UserStateService.SignOut();
                    ToastService.ShowInfo("Your account was deleted");
                    NavigationManager.NavigateTo("/", false, false);
                }
            }, new ModalContainerOptions()
            {
                Background = DialogBackground.Light,
                Size = default,
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each sequence number must stay fixed to its position in this method and be unique
            // within it, because Blazor's diff matches frames between renders by these numbers.
            // Every Open call needs its matching Close in the same branch. The error branch and
            // the normal branch use separate number ranges, so frames from one are never matched
            // to the other.
            builder.OpenComponent<SeoBase>(0);
            // Page metadata is passed to SeoBase as named parameters: canonical path /account, the
            // title and a no-index flag.
            builder.AddAttribute(1, "Canonical", "/account");
            builder.AddAttribute(2, "Title", "Account");
            builder.AddAttribute(3, "NoIndex", true);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\n\n");

            builder.OpenElement(5, "header");
            builder.AddAttribute(6, "class", "app-header large");
            builder.AddAttribute(7, CssScope);
            builder.OpenComponent<BackHeader>(8);
            builder.AddAttribute(9, "Title", "Account");
            builder.AddAttribute(10, "BackUrl", "/");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(11, "\n");

            builder.OpenElement(12, "main");
            builder.AddAttribute(13, "class", "app-main large");
            builder.AddAttribute(14, CssScope);
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "container");
            builder.AddAttribute(17, CssScope);

            if (Ex != null)
            {
                builder.OpenComponent<PageError>(18);
                builder.AddAttribute(19, "Exception", Ex);
                builder.AddAttribute(20, "CanReloadPage", true);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "inner-container");
                builder.AddAttribute(23, CssScope);

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "b-card mb-12");
                builder.AddAttribute(26, CssScope);

                // Rows that need the loaded record, such as its profile URL, id and image date,
                // are emitted only when User is set. The rows after this block use
                // null-conditional access and render even without it.
                if (User != null)
                {
                    builder.OpenElement(27, "a");
                    builder.AddAttribute(28, "class", "b-card_row b-hover b-card_row-large");
                    builder.AddAttribute(29, "href", UrlHelper.GetUrl(User));
                    builder.AddAttribute(30, CssScope);
                    builder.AddMarkupContent(31, "<span class=\"b-card_title\" b-gkj157gr9n>Profile</span>\n                            <span class=\"b-card_row-value\" b-gkj157gr9n></span>\n                            ");
                    builder.AddMarkupContent(32, ArrowMarkup);
                    builder.CloseElement();

                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "b-card_row b-hover avatar-row");
                    // Created with this component as receiver, so Blazor re-renders the page after
                    // the handler runs.
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAvatarClick));
                    builder.AddAttribute(36, CssScope);
                    builder.AddMarkupContent(37, "<div class=\"flex flex-column\" b-gkj157gr9n><span class=\"avatar-title\" b-gkj157gr9n>Avatar</span>\n                                <span class=\"avatar-description\" b-gkj157gr9n>Stay anonymous. Don’t use real photo</span></div>\n                            <div class=\"flex-grow\" b-gkj157gr9n></div>\n                            ");
                    builder.OpenComponent<LoginUserAvatar>(38);
                    builder.AddAttribute(39, "Size", 64);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(40, "\n                        ");

                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "class", "b-card_row b-hover avatar-row");
                    builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBgClick));
                    builder.AddAttribute(44, CssScope);
                    builder.AddMarkupContent(45, "<div class=\"flex flex-column\" b-gkj157gr9n><span class=\"avatar-title\" b-gkj157gr9n>Background</span>\n                                <span class=\"avatar-description\" b-gkj157gr9n>Background photo of your profile</span></div>\n                            <div class=\"flex-grow\" b-gkj157gr9n></div>");
                    // The background preview appears only when the profile image date exists. That
                    // date, formatted as yyyyMMddHHmmss, becomes the v query value. Each new image
                    // date therefore yields a new URL, and the browser fetches the image again
                    // instead of reusing a cached copy.
                    if (User.Data?.ProfileImageDate != null)
                    {
                        builder.OpenElement(46, "img");
                        builder.AddAttribute(47, "class", "bg-img");
                        builder.AddAttribute(48, "src", $"/users/{User.Id}/bg-600.jpg?v={User.Data.ProfileImageDate.Value.ToString("yyyyMMddHHmmss")}");
                        builder.AddAttribute(49, CssScope);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }

                builder.OpenElement(50, "a");
                builder.AddAttribute(51, "class", "b-card_row b-hover");
                builder.AddAttribute(52, "href", "/account/settings/display-name");
                builder.AddAttribute(53, CssScope);
                builder.AddMarkupContent(54, "<span class=\"b-card_row-title\" b-gkj157gr9n>Display Name</span>\n                        ");
                builder.OpenElement(55, "span");
                builder.AddAttribute(56, "class", "b-card_row-value");
                builder.AddAttribute(57, CssScope);
                // AddContent writes escaped text, and a null value renders nothing, so a missing
                // user leaves the value cell empty.
                builder.AddContent(58, User?.DisplayName);
                builder.CloseElement();
                builder.AddMarkupContent(59, "\n                        ");
                builder.AddMarkupContent(60, ArrowMarkup);
                builder.CloseElement();
                builder.AddMarkupContent(61, "\n                    ");

                builder.OpenElement(62, "a");
                builder.AddAttribute(63, "class", "b-card_row b-hover");
                builder.AddAttribute(64, "href", "/account/settings/user-name");
                builder.AddAttribute(65, CssScope);
                builder.AddMarkupContent(66, "<span class=\"b-card_row-title\" b-gkj157gr9n>User Name</span>\n                        ");
                builder.OpenElement(67, "span");
                builder.AddAttribute(68, "class", "b-card_row-value");
                builder.AddAttribute(69, CssScope);
                // The @ prefix is its own text frame, so it shows even when UserName is null.
                builder.AddContent(70, "@");
                builder.AddContent(71, User?.UserName);
                builder.CloseElement();
                builder.AddMarkupContent(72, "\n                        ");
                builder.AddMarkupContent(73, ArrowMarkup);
                builder.CloseElement();
                builder.AddMarkupContent(74, "\n                    ");

                builder.OpenElement(75, "a");
                builder.AddAttribute(76, "class", "b-card_row b-hover");
                builder.AddAttribute(77, "href", "/account/settings/description");
                builder.AddAttribute(78, CssScope);
                builder.AddMarkupContent(79, "<span class=\"b-card_row-title\" b-gkj157gr9n>Description</span>\n                        ");
                builder.OpenElement(80, "span");
                builder.AddAttribute(81, "class", "b-card_row-value");
                builder.AddAttribute(82, CssScope);
                builder.AddContent(83, User?.Data?.Description);
                builder.CloseElement();
                builder.AddMarkupContent(84, "\n                        ");
                builder.AddMarkupContent(85, ArrowMarkup);
                builder.CloseElement();
                builder.AddMarkupContent(86, "\n                    ");

                builder.OpenElement(87, "a");
                builder.AddAttribute(88, "class", "b-card_row b-hover");
                builder.AddAttribute(89, "href", "/account/settings/links");
                builder.AddAttribute(90, CssScope);
                builder.AddMarkupContent(91, "<span class=\"b-card_row-title\" b-gkj157gr9n>Links</span>");
                // Stays empty when Urls is null or has zero entries. One entry shows 1 link, and
                // for example three entries show 3 links.
                var linksText = "";
                if (User?.Data?.Urls != null)
                {
                    if (User.Data.Urls.Length == 1)
                    {
                        linksText = "1 link";
                    }
                    if (User.Data.Urls.Length > 1)
                    {
                        linksText = $"{User.Data.Urls.Length} links";
                    }
                }
                builder.OpenElement(92, "span");
                builder.AddAttribute(93, "class", "b-card_row-value");
                builder.AddAttribute(94, CssScope);
                builder.AddContent(95, linksText);
                builder.CloseElement();
                builder.AddMarkupContent(96, ArrowMarkup);
                builder.CloseElement();
                // Closes the first card. The next two cards hold email and password, then sign-out
                // and delete.
                builder.CloseElement();
                builder.AddMarkupContent(97, "\n\n                ");

                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "b-card mb-12");
                builder.AddAttribute(100, CssScope);
                builder.OpenElement(101, "a");
                builder.AddAttribute(102, "class", "b-card_row b-hover");
                builder.AddAttribute(103, "href", "/account/settings/email");
                builder.AddAttribute(104, CssScope);
                builder.AddMarkupContent(105, "<span class=\"b-card_row-title\" b-gkj157gr9n>Email</span>\n                        ");
                builder.OpenElement(106, "span");
                builder.AddAttribute(107, "class", "b-card_row-value");
                builder.AddAttribute(108, CssScope);
                builder.AddContent(109, Email);
                builder.CloseElement();
                builder.AddMarkupContent(110, "\n                        ");
                builder.AddMarkupContent(111, ArrowMarkup);
                builder.CloseElement();
                builder.AddMarkupContent(112, "\n                    ");
                // Static row with a fixed masked value: no password data is read, and its arrow is
                // inlined rather than taken from ArrowMarkup.
                builder.AddMarkupContent(113, "<a class=\"b-card_row b-hover\" href=\"/account/settings/password\" b-gkj157gr9n><span class=\"b-card_row-title\" b-gkj157gr9n>Password</span>\n                        <span class=\"b-card_row-value\" b-gkj157gr9n>********</span>\n                        <span class=\"b-card_row-arrow material-icons\" translate=\"no\" b-gkj157gr9n>chevron_right</span></a>");
                // Closes the email and password card.
                builder.CloseElement();
                builder.AddMarkupContent(114, "\n\n                ");

                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "class", "b-card mb-12");
                builder.AddAttribute(117, CssScope);
                builder.OpenElement(118, "div");
                builder.AddAttribute(119, "class", "b-card_row b-hover");
                // Bound as an awaited callback, so a failed sign-out reaches the renderer.
                builder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOut));
                builder.AddAttribute(121, CssScope);
                builder.AddMarkupContent(122, "<span class=\"b-card_row-title\" b-gkj157gr9n>Sign out</span>\n                        <span class=\"b-card_row-value\" b-gkj157gr9n></span>\n                        ");
                builder.AddMarkupContent(123, ArrowMarkup);
                builder.CloseElement();
                builder.AddMarkupContent(124, "\n                    ");
                builder.OpenElement(125, "div");
                builder.AddAttribute(126, "class", "b-card_row b-hover");
                // Passed as a plain Action because DeleteAccount is synchronous and only opens the
                // dialog. The follow-up work happens in the dialog callback.
                builder.AddAttribute(127, "onclick", (Action)DeleteAccount);
                builder.AddAttribute(128, CssScope);
                builder.AddMarkupContent(129, "<span class=\"b-card_row-title\" b-gkj157gr9n>Delete Account</span>\n                        <span class=\"b-card_row-value\" b-gkj157gr9n></span>\n                        ");
                builder.AddMarkupContent(130, ArrowMarkup);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // Shared by both branches: closes the container div, then main.
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
