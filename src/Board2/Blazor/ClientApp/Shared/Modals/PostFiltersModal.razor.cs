/*
 * Lets the user edit a post search request in a dialog: included tags, which tag blacklist
 * applies, post type and, for admins, post status. The request arrives inside
 * PostFiltersModalData. The tag chips and the type and status radio groups change it directly,
 * while the blacklist choice is held apart in CurrentBlacklistType. OnInitializedAsync loads the
 * user's limits and the stored blacklist type. Done saves any custom blacklist edits, stores the
 * chosen type when needed and passes the request to Result.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Blazor.ClientApp.Shared.Modals.InfoDialogs;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Posts;
using LibApplicationStorage.Common;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Models;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Shared.Modals;

/// <summary>
/// Input wrapper for the dialog; Request is the object that the controls edit and that Done passes
/// to Result.
/// </summary>
public class PostFiltersModalData
{
    public required SearchPostsRequest Request { get; init; }
    public required bool EnableSort { get; init; }
}

/// <summary>
/// Data holds the incoming request, and the result type is the edited SearchPostsRequest.
/// </summary>
public class PostFiltersModal : DialogWithDataAndResult<PostFiltersModalData, SearchPostsRequest>

{
    /// <summary>
    /// Holds the blacklist type as loaded from storage. It stays null when nothing was stored or
    /// loading failed, and Done uses that to decide whether a write is needed.
    /// </summary>
    private BlacklistType? _initialBlacklistType = null!;

    [Inject] public required IUserLimitationsService UserLimitationsService { get; set; }
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }
    [Inject] public required IApplicationStorage ApplicationStorage { get; set; }
    [Inject] public required IToastService ToastService { get; set; }

    /// <summary>
    /// Returns false while limits are unknown or the request has no tag list. Otherwise it asks
    /// whether one more tag would pass the limit: with 3 included tags it checks a count of 4. It
    /// drives the Add chip's Disabled state and the maximum-tags note.
    /// </summary>
    public bool IsAddIncludeDisabled => UserLimitations == null ? false : Data.Request.IncludeTags == null ? false : UserLimitations.IsExceedsTagIncludeLimit(Data.Request.IncludeTags.Count + 1);

    /// <summary>
    /// Stays null when the limits service failed during initialisation.
    /// </summary>
    public UserLimitationsStrict? UserLimitations { get; private set; }
    /// <summary>
    /// Selected blacklist option, bound to the radio group; it is null only if reading storage
    /// failed.
    /// </summary>
    public BlacklistType? CurrentBlacklistType { get; private set; }
    /// <summary>
    /// Set by the component reference capture only when the Custom branch renders for a signed-in
    /// user. It is null until then, and Done skips SaveChanges while it is null.
    /// </summary>
    public UserTagBlacklist UserTagBlacklistControl { get; set; }
    

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // An anonymous user passes a null Id to the limits service. A failure here is only
            // logged, and the blacklist load below still runs.
            var user = UserStateService.GetUser();
            UserLimitations = await UserLimitationsService.GetAsync(user?.Id);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }

        try
        {
            _initialBlacklistType = await ApplicationStorage.Get<BlacklistType?>(AppApplicationStorageFields.PostSearchTagBlacklistType);
            // When nothing is stored, the radio group shows Default (System) while
            // _initialBlacklistType stays null, so Done can tell a kept default from an explicit
            // choice.
            CurrentBlacklistType = _initialBlacklistType ?? BlacklistType.System;
        }
        catch (Exception e)
        {
            Console.WriteLine($"{nameof(PostFiltersModal)}->{nameof(OnInitializedAsync)} : {e.Message}");
        }

        // The base initialisation runs last, after both loads, whether or not they failed.
        await base.OnInitializedAsync();
    }

    public void OpenIncludeTagDialog()
    {
        // The picked tag's value is added to the request's include list, and StateHasChanged
        // re-renders so the new chip and the Add limit show.
        DialogService.OpenTagSearch(null, (tag) =>
        {
            Data.Request.IncludeTag(tag.Value);
            StateHasChanged();
        });
    }

    private async Task Done()
    {
        // Custom blacklist edits are saved before the type is checked, even if the chosen type is
        // no longer Custom. A failed save keeps the dialog open with the edits.
        try
        {
            if (UserTagBlacklistControl != null)
                await UserTagBlacklistControl.SaveChanges();
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
            return;
        }

        // Worked cases for this block: nothing stored and Default kept means no write; nothing
        // stored and None chosen writes None; a stored Custom switched back to Default writes
        // System.
        try
        {
            // Blacklist type validation
            CurrentBlacklistType ??= BlacklistType.System;
            if (CurrentBlacklistType == BlacklistType.User && UserStateService.User == null)
            {
                // If user is not (signed in/signed up), user blacklist type will be set back to system
                CurrentBlacklistType = BlacklistType.System;
            }

            // Nothing is stored while no type was saved before and the default type is kept
            if (_initialBlacklistType != null || CurrentBlacklistType != BlacklistType.System)
                await ApplicationStorage.Save(AppApplicationStorageFields.PostSearchTagBlacklistType, CurrentBlacklistType);
        }
        catch (Exception e)
        {
            // A failed write of the type is only logged, and the dialog still passes its result.
            Console.WriteLine($"{nameof(PostFiltersModal)}->{nameof(Done)} : {e.Message}");
        }

        // Passes Data.Request, carrying the edits made by the chips and radio groups.
        Result(Data.Request);
    }

    /// <summary>
    /// Both Learn more links open an info dialog over a visible overlay, and neither method closes
    /// the filters dialog.
    /// </summary>
    public void ShowLearnMoreDefaultBlacklist() =>
        DialogService.Open<DefaultTagBlacklistInfoDialog>(
            new ModalContainerOptions { Background = DialogBackground.Overlay, OverlayMode = OverlayMode.Visible });

    public void ShowLearnMoreCustomBlacklist() =>
        DialogService.Open<CustomTagBlacklistInfoDialog>(
            new ModalContainerOptions { Background = DialogBackground.Overlay, OverlayMode = OverlayMode.Visible });

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders a header, three filter blocks separated by dividers, a status block for admins
        // only, and then the Done and Close buttons.
        builder.AddMarkupContent(0, "<div class=\"b-dialog-header\" b-vxvhk5lim0>Filters</div>\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "b-dialog-content scrollbar");
        builder.AddAttribute(3, "b-vxvhk5lim0");

        // Included tags
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "filter-block");
        builder.AddAttribute(6, "b-vxvhk5lim0");
        builder.AddMarkupContent(7, "<span class=\"title\" b-vxvhk5lim0>Included tags</span>\n        ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "flow-root");
        builder.AddAttribute(10, "b-vxvhk5lim0");
        // The Add chip always comes first, and its Disabled state comes from IsAddIncludeDisabled.
        builder.OpenComponent<AppChip>(11);
        builder.AddAttribute(12, "Title", "Add");
        builder.AddAttribute(13, "Icon", "add");
        builder.AddAttribute(14, "Disabled", IsAddIncludeDisabled);
        builder.AddAttribute(15, "InnerClass", "mr-8 mb-8 left");
        builder.AddAttribute(16, "Click", EventCallback.Factory.Create(this, OpenIncludeTagDialog));
        builder.CloseComponent();
        if (Data.Request.IncludeTags != null)
        {
            // Every tag chip reuses sequence numbers 17 to 21, which the renderer allows for
            // repeated loop content. Each click lambda captures its own tag, so closing a chip
            // passes that tag to RemoveTag.
            foreach (var tag in Data.Request.IncludeTags)
            {
                builder.OpenComponent<AppChip>(17);
                builder.AddAttribute(18, "InnerClass", "mr-8 mb-8 left");
                builder.AddAttribute(19, "Title", tag);
                builder.AddAttribute(20, "CanClose", true);
                builder.AddAttribute(21, "Click", EventCallback.Factory.Create(this, () => Data.Request.RemoveTag(tag)));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
        if (IsAddIncludeDisabled)
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "center-container b-text-secondary mt-4 mb-4");
            builder.AddAttribute(24, "style", "font-size: 12px");
            builder.AddAttribute(25, "b-vxvhk5lim0");
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "b-vxvhk5lim0");
            builder.AddContent(28, "Maximum ");
            // This branch renders only when IsAddIncludeDisabled is true, which needs loaded
            // limits.
            builder.AddContent(29, UserLimitations?.MaxIncludeTags.ToString() ?? "NaN");
            builder.AddContent(30, " tags");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(31, "\n    <div class=\"divider mt-8\" b-vxvhk5lim0></div>\n    ");

        // Tag blacklist
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "filter-block");
        builder.AddAttribute(34, "b-vxvhk5lim0");
        builder.AddMarkupContent(35, "<span class=\"title\" b-vxvhk5lim0>Tag blacklist</span>\n        ");
        builder.OpenElement(36, "div");
        // The content class is applied only for the None option; the other two options render a
        // subtitle below the group.
        builder.AddAttribute(37, "class", CurrentBlacklistType == BlacklistType.None ? "content" : "");
        builder.AddAttribute(38, "b-vxvhk5lim0");
        builder.OpenComponent<AppRadioGroup<BlacklistType?>>(39);
        builder.AddAttribute(40, "Items", PostSearchBlacklistTypes);
        builder.AddAttribute(41, "Value", CurrentBlacklistType);
        // Changing the option only updates CurrentBlacklistType; nothing is stored until Done
        // runs.
        builder.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<BlacklistType?>(this, value => CurrentBlacklistType = value));
        builder.CloseComponent();
        if (CurrentBlacklistType == BlacklistType.System)
        {
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "mt-8");
            builder.AddAttribute(45, "b-vxvhk5lim0");
            builder.AddMarkupContent(46, "<span class=\"b-text-secondary subtitle\" b-vxvhk5lim0>Use system-defined tag blacklist</span>\n                    ");
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, "class", "b-text-secondary subtitle link mr-4");
            builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowLearnMoreDefaultBlacklist));
            builder.AddAttribute(50, "b-vxvhk5lim0");
            builder.AddContent(51, "Learn more");
            builder.CloseElement();
            builder.CloseElement();
        }
        if (CurrentBlacklistType == BlacklistType.User)
        {
            // Custom needs a signed-in user. Anonymous users get a note instead of the editor, and
            // Done resets their choice to System.
            if (UserStateService.User == null)
            {
                builder.AddMarkupContent(52, "<div class=\"mt-8\" b-vxvhk5lim0><span class=\"b-text-secondary subtitle\" b-vxvhk5lim0>You need to sign in or sign up too use this feature</span></div>");
            }
            else
            {
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "mt-8 mb-8");
                builder.AddAttribute(55, "b-vxvhk5lim0");
                builder.AddMarkupContent(56, "<span class=\"b-text-secondary subtitle\" b-vxvhk5lim0>Create your own set of blocked tags</span>\n                        ");
                builder.OpenElement(57, "span");
                builder.AddAttribute(58, "class", "b-text-secondary subtitle link mr-4");
                builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowLearnMoreCustomBlacklist));
                builder.AddAttribute(60, "b-vxvhk5lim0");
                builder.AddContent(61, "Learn more");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(62, "\n                    ");
                // The editor receives the loaded limits, and its reference is kept so Done can
                // call SaveChanges on it.
                builder.OpenComponent<UserTagBlacklist>(63);
                builder.AddAttribute(64, "UserLimitations", UserLimitations);
                builder.AddComponentReferenceCapture(65, value => UserTagBlacklistControl = (UserTagBlacklist)value);
                builder.CloseComponent();
            }
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(66, "\n    <div class=\"divider mt-8\" b-vxvhk5lim0></div>\n    ");

        // Types
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "filter-block");
        builder.AddAttribute(69, "b-vxvhk5lim0");
        builder.AddMarkupContent(70, "<span class=\"title\" b-vxvhk5lim0>Types</span>\n        ");
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "content");
        builder.AddAttribute(73, "b-vxvhk5lim0");
        builder.OpenComponent<AppRadioGroup<PostType?>>(74);
        builder.AddAttribute(75, "Items", PostTypes);
        // The type radio group writes straight into the request, and the All option stores null.
        builder.AddAttribute(76, "Value", Data.Request.Type);
        builder.AddAttribute(77, "ValueChanged", EventCallback.Factory.Create<PostType?>(this, value => Data.Request.Type = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Status
        if (UserStateService.IsAdmin())
        {
            // Only admins see the status filter; for everyone else Request.Status is left as it
            // came in.
            builder.AddMarkupContent(78, "<div class=\"divider mt-8\" b-vxvhk5lim0></div>\n        ");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "filter-block");
            builder.AddAttribute(81, "b-vxvhk5lim0");
            builder.AddMarkupContent(82, "<span class=\"title\" b-vxvhk5lim0>Status</span>\n            ");
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "content");
            builder.AddAttribute(85, "b-vxvhk5lim0");
            builder.OpenComponent<AppRadioGroup<PostStatus?>>(86);
            builder.AddAttribute(87, "Items", AppRadioGroupSets.PostStatuses);
            builder.AddAttribute(88, "Value", Data.Request.Status);
            builder.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<PostStatus?>(this, value => Data.Request.Status = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(90, "\n<div class=\"divider\" b-vxvhk5lim0></div>\n");

        // Actions
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "b-dialog-actions");
        builder.AddAttribute(93, "b-vxvhk5lim0");
        builder.OpenComponent<AppIconButton>(94);
        builder.AddAttribute(95, "CssClass", "b-card_row-arrow ml-8");
        builder.AddAttribute(96, "Icon", "done");
        // Done runs the saves and passes the result, while the close button calls the inherited
        // Close and skips everything in Done.
        builder.AddAttribute(97, "Click", EventCallback.Factory.Create(this, Done));
        builder.CloseComponent();
        builder.AddMarkupContent(98, "\n    ");
        builder.OpenComponent<AppIconButton>(99);
        builder.AddAttribute(100, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(101, "Icon", "close");
        builder.AddAttribute(102, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Options for the blacklist radio group in display order: Default maps to System, Custom to
    /// User and None to None.
    /// </summary>
    public List<AppRadioGroupItem<BlacklistType?>> PostSearchBlacklistTypes { get; set; } = new()
    {
        new AppRadioGroupItem<BlacklistType?>
        {
            Title = "Default",
            Value = BlacklistType.System,
        },
        new AppRadioGroupItem<BlacklistType?>
        {
            Title = "Custom",
            Value = BlacklistType.User,
        },
        new AppRadioGroupItem<BlacklistType?>
        {
            Title = "None",
            Value = BlacklistType.None,
        },
    };

    /// <summary>
    /// Type options; All carries a null value, which is what clears Request.Type.
    /// </summary>
    public List<AppRadioGroupItem<PostType?>> PostTypes { get; set; } = new()
    {
        new AppRadioGroupItem<PostType?>
        {
            Title = "All",
            Value = null,
        },
        new AppRadioGroupItem<PostType?>
        {
            Title = "Pictures",
            Value = PostType.Image,
        },
        new AppRadioGroupItem<PostType?>
        {
            Title = "Videos",
            Value = PostType.Video,
        },
    };
}
