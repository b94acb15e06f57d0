/*
 * Renders a user's profile card: background image, avatar, action buttons, display name with
 * attribute chips, @username, description, follow counts with links, external links, and finally
 * ChildContent. Whether the signed-in user is the shown User decides several things: whether the
 * background and avatar respond to clicks that open image-change dialogs, and whether "Edit
 * profile" or a follow button appears. An admin flag from UserStateService adds a button that
 * opens the admin settings dialog for User.Id.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Models.Enums;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Components.SpecialChips;
using Board2.Blazor.ClientApp.Shared.Modals.Admin;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Extensions;
using Board2.Shared.Models;
using Board2.Shared.Models.UserRelations;
using Core.Enums;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserProfile : ComponentBase
{
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required NavigationManager NavigationManager { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }
    [Parameter, EditorRequired] public required User User { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Returns true only when a signed-in user exists and their Id equals User.Id. A null result
    /// from GetUser fails the property pattern and yields false. For example, signed in as 7 and
    /// viewing 7 gives true, while no session gives false.
    /// </summary>
    public bool IsMe()
    {
        var user = UserStateService.GetUser();
        return user is { Id: var id } && id == User.Id;
    }

    private void GoToEditAccount()
    {
        NavigationManager.NavigateTo("/account");
    }

    private void OpenAdminUserSettings()
    {
        // The shown user's Id is the value passed to the admin settings dialog.
        DialogService.Open<UserAdminSettingsDialog, int>(User.Id);
    }

    private void ChangeAvatarImage()
    {
        // This guard matters because the background click handler at 323 is attached for every
        // viewer. Without it, other viewers could open the background dialog.
        if (!IsMe()) return;
        // The avatar dialog receives the signed-in user object. The background dialog receives the
        // displayed User; both have the same Id once IsMe passes.
        DialogService.ChangeAvatar(UserStateService.GetUser());
    }

    private void ChangeProfileBackgroundImage()
    {
        if (!IsMe()) return;
        DialogService.ChangeProfileBackground(User);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants rising through the method, and gaps between them
        // are harmless. The renderer diffs frames by these numbers, so reusing one for a different
        // frame or computing them at run time would corrupt updates.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "profile-root b-card");

        builder.OpenElement(3, "div");
        // Only the owner gets the hover class. Other viewers get the plain class with a trailing
        // space.
        builder.AddAttribute(4, "class", "profile-background " + (IsMe() ? "b-hover_foreground" : ""));
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeProfileBackgroundImage));
        if (User.Data?.ProfileImageDate != null)
        {
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "class", "bg-img");
            // The v query string is the image date formatted as 14 digits (yyyyMMddHHmmss). A new
            // ProfileImageDate therefore yields a new URL. When the date is null, no img element
            // is rendered at all.
            builder.AddAttribute(9, "src", $"/users/{User.Id}/bg-600.jpg?v={User.Data.ProfileImageDate.Value.ToString("yyyyMMddHHmmss")}");
            builder.CloseElement();
        }
        builder.CloseElement();

        // Both branches draw the same 128-pixel avatar. They differ only in the hover class and
        // the click handler, and each uses its own sequence numbers.
        if (IsMe())
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "profile-avatar b-hover_foreground");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeAvatarImage));
            builder.OpenComponent<AppUserAvatar>(15);
            builder.AddAttribute(16, "CssClass", "avatar");
            builder.AddAttribute(17, "User", User);
            builder.AddAttribute(18, "Size", 128);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "profile-avatar");
            builder.OpenComponent<AppUserAvatar>(22);
            builder.AddAttribute(23, "CssClass", "avatar");
            builder.AddAttribute(24, "User", User);
            builder.AddAttribute(25, "Size", 128);
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "profile-content");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "profile-actions");
        if (IsMe())
        {
            builder.OpenComponent<AppButton>(32);
            builder.AddAttribute(33, "Style", AppButtonStyle.Secondary);
            builder.AddAttribute(34, "Text", "Edit profile");
            builder.AddAttribute(35, "Click", EventCallback.Factory.Create(this, GoToEditAccount));
            builder.CloseComponent();
        }
        else
        {
            // Viewers other than the profile owner get a follow button aimed at User.Id.
            builder.OpenComponent<FollowButton<UserFollow>>(36);
            builder.AddAttribute(37, "TargetId", User.Id);
            builder.CloseComponent();
        }
        // This check is independent of IsMe, so an admin viewing their own profile sees both "Edit
        // profile" and this button.
        if (UserStateService.IsAdmin())
        {
            builder.OpenComponent<AppButton>(38);
            builder.AddAttribute(39, "Style", AppButtonStyle.Secondary);
            builder.AddAttribute(40, "InnerClass", "mr-8");
            builder.AddAttribute(41, "Text", "...");
            builder.AddAttribute(42, "Click", EventCallback.Factory.Create(this, OpenAdminUserSettings));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n        ");

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "username-content");
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "style", "display: flex;align-items: center;");
        builder.OpenElement(50, "span");
        builder.AddAttribute(51, "class", "display-name left");
        builder.AddContent(53, User.DisplayName);
        builder.CloseElement();
        // On your own profile the Premium1 chip appears without the b-link class. Other viewers
        // get the chip with b-link at 410.
        if (UserStateService.IsMe(User.Id))
        {
            if (User.HasAttribute(UserAttribute.Premium1))
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "ml-8 left");
                builder.OpenComponent<Premium1Chip>(57);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
        else if (User.HasAttribute(UserAttribute.Premium1))
        {
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "ml-8 left b-link");
            builder.OpenComponent<Premium1Chip>(61);
            builder.CloseComponent();
            builder.CloseElement();
        }
        // The Artist chip shows for every viewer whenever the attribute is present.
        if (User.HasAttribute(UserAttribute.Artist))
        {
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "ml-8 left");
            builder.OpenComponent<ArtistChip>(65);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(66, "\n            ");
        builder.OpenElement(67, "span");
        builder.AddAttribute(68, "class", "username");
        // The "@" and the UserName are written as two separate text frames.
        builder.AddContent(70, "@");
        builder.AddContent(71, User.UserName);
        builder.CloseElement();
        builder.CloseElement();

        // The description is skipped when it is null, empty or whitespace only, and also when Data
        // is null.
        if (!string.IsNullOrWhiteSpace(User.Data?.Description))
        {
            builder.OpenElement(72, "span");
            builder.AddAttribute(73, "class", "user-description");
            builder.AddContent(75, User.Data.Description);
            builder.CloseElement();
        }

        if (User.Data != null)
        {
            // The counts row appears only when at least one count is positive. Inside it, each
            // link is written only for a count above zero.
            if (User.Data.Followers > 0 || User.Data.Following > 0 || User.Data.FollowingPlaylists > 0)
            {
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "mt-4");
                if (User.Data.Followers > 0)
                {
                    builder.OpenElement(79, "a");
                    builder.AddAttribute(80, "class", "link mr-12");
                    builder.AddAttribute(81, "href", UrlHelper.GetUrl(User, UserPageLocation.Followers));
                    builder.AddContent(83, User.Data.Followers);
                    builder.AddContent(84, " ");
                    // A count of 1 reads "1 follower", and a count of 2 reads "2 followers".
                    builder.AddContent(85, User.Data.Followers > 1 ? "followers" : "follower");
                    builder.CloseElement();
                }
                if (User.Data.Following > 0)
                {
                    builder.OpenElement(86, "a");
                    builder.AddAttribute(87, "class", "link mr-12");
                    builder.AddAttribute(88, "href", UrlHelper.GetUrl(User, UserPageLocation.Following));
                    builder.AddContent(90, User.Data.Following);
                    builder.AddContent(91, " following");
                    builder.CloseElement();
                }
                if (User.Data.FollowingPlaylists > 0)
                {
                    builder.OpenElement(92, "a");
                    builder.AddAttribute(93, "class", "link mr-12");
                    builder.AddAttribute(94, "href", UrlHelper.GetUrl(User, UserPageLocation.PlaylistFollowing));
                    builder.AddContent(96, User.Data.FollowingPlaylists);
                    builder.AddContent(97, " following playlists");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        builder.OpenComponent<ExternalLinkGroup>(98);
        builder.AddAttribute(99, "CssClass", "mt-12");
        // When User.Data is null, null is passed as Links.
        builder.AddAttribute(100, "Links", User.Data?.Urls);
        builder.CloseComponent();
        // This closes the profile-content div opened at 357.
        builder.CloseElement();

        builder.AddMarkupContent(101, "\n    ");
        // ChildContent is placed after profile-content inside the root card. When it is null,
        // nothing is added.
        builder.AddContent(102, ChildContent);
        builder.CloseElement();
    }
}
