/*
 * Edits the signed-in user's tag blacklist: tags are loaded once on initialisation, added through
 * the tag search dialog or removed with their chips, and every edit stays in memory. Nothing is
 * sent until the owner calls SaveChanges, which compares the list with the ids recorded at load
 * time and saves only when they differ. A spinner shows while loading, a load error replaces the
 * chips with its message, and a maximum note appears once adding is disabled.
 */
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class UserTagBlacklist : ComponentBase
{
    [Inject] public required IUserStateService UserStateService { get; set; }
    [Inject] public required ITagBlacklistService TagBlacklistService { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }

    /// <summary>
    /// Ids as loaded, the baseline for SaveChanges; it stays null when there was no user or loading
    /// failed, and SaveChanges then does nothing.
    /// </summary>
    private HashSet<int>? _initialTags;
    [Parameter] public UserLimitationsStrict? UserLimitations { get; set; }
    public bool IsLoading { get; set; }
    public Exception? Ex { get; set; }
    public List<Tag> Tags { get; private set; } = new();
    public bool IsAddDisabled
    {
        get
        {
            if(UserLimitations == null) return false;
            // Asks whether a list one tag longer than now would exceed the limit, so adding is
            // blocked before the next tag is added; with no limitations given, adding is allowed.
            return UserLimitations.IsExceedsTagBlockLimit(Tags.Count + 1);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "center-container");
            builder.AddAttribute(2, "style", "height: 40px; position: relative");
            builder.OpenComponent<AppControlLoader>(3);
            builder.AddAttribute(4, "Rounded", true);
            builder.AddAttribute(5, "Inversed", false);
            builder.CloseComponent();
            builder.CloseElement();
            // Returning here skips the error, the chips and the limit note while loading.
            return;
        }
        if (Ex != null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "center-container");
            builder.AddAttribute(8, "style", "height: 40px");
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "b-text-error");
            builder.AddContent(11, Ex.Message);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "flow-root");
            builder.OpenComponent<AppChip>(14);
            builder.AddAttribute(15, "Icon", "add");
            builder.AddAttribute(16, "Title", "Add");
            builder.AddAttribute(17, "InnerClass", "mr-8 mb-8 left");
            builder.AddAttribute(18, "Disabled", IsAddDisabled);
            builder.AddAttribute(19, "Click", EventCallback.Factory.Create(this, OnAdd));
            builder.CloseComponent();
            foreach (var tag in Tags)
            {
                builder.OpenComponent<AppTagChip>(20);
                builder.AddAttribute(21, "Tag", tag);
                builder.AddAttribute(22, "CssClass", "mr-8 mb-8 left");
                builder.AddAttribute(23, "IsLink", false);
                builder.AddAttribute(24, "CanRemove", true);
                builder.AddAttribute(25, "Click", EventCallback.Factory.Create<Tag>(this, OnRemove));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        if (IsAddDisabled)
        {
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "center-container b-text-secondary mt-4 mb-4");
            builder.AddAttribute(28, "style", "font-size: 12px");
            builder.OpenElement(29, "span");
            builder.AddContent(30, "Maximum ");
            builder.AddContent(31, UserLimitations?.MaxBlockTags.ToString() ?? "NaN");
            builder.AddContent(32, " tags");
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        var user = UserStateService.User;
        // Without a signed-in user nothing loads, Tags stays empty and _initialTags stays null.
        if (user != null)
        {
            IsLoading = true;
            try
            {
                Tags = await TagBlacklistService.GetTags(user.Id);
                _initialTags = new HashSet<int>(Tags.Select(e => e.Id));
            }
            catch (Exception e)
            {
                // The exception is kept for display rather than rethrown; Tags is left as it was,
                // empty at first.
                Ex = e;
            }
            finally
            {
                IsLoading = false;
            }
        }
        await base.OnInitializedAsync();
    }

    
    private void OnRemove(Tag tag)
    {
        // Matched by Id, not by reference, so a tag object that differs from the stored one still
        // removes the right entry.
        var item = Tags.FirstOrDefault(e => e.Id == tag.Id);
        if (item != null) Tags.Remove(item);
        StateHasChanged();
    }

    
    private void OnAdd()
    {
        // The dialog offers no custom tags and returns through a plain callback, so
        // StateHasChanged is needed to show the new chip; a tag whose Id is already listed is
        // ignored.
        DialogService.OpenTagSearch(new TagSearchDialogData() { CanCreateCustomTag = false }, tag =>
        {
            if (Tags.Any(e => e.Id == tag.Id)) return;
            Tags.Add(tag);
            StateHasChanged();
        });
    }

    public async Task SaveChanges()
    {
        if(_initialTags == null) return;
        var user = UserStateService.User;
        if(user == null) return;
        bool areTagsChanged = false;
        // Since OnAdd never adds a repeated id, equal counts plus every current id found in the
        // initial set mean the lists match; e.g. initial {1,2} and current {2,3} have equal counts
        // but 3 is missing, so a save follows.
        if (Tags.Count != _initialTags.Count) areTagsChanged = true;
        else
        {
            foreach(var item in Tags)
            {
                if (!_initialTags.Contains(item.Id))
                {
                    areTagsChanged = true;
                    break;
                }
            }
        }

        if (areTagsChanged)
        {
            try
            {
                // The whole current id list is sent, not just the difference.
                await TagBlacklistService.Save(user.Id, Tags.Select(e => e.Id).ToList());
            }
            catch(Exception e)
            {
                // Save failures are logged and handed on, so the caller can keep the changes.
                Console.WriteLine($"{nameof(UserTagBlacklist)}->{nameof(SaveChanges)} : {e.Message}");      
                throw;
            }
        }
    }
}
