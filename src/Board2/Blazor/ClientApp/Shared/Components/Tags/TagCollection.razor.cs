/*
 * Shows a set of tags and, in edit mode, lets the user remove or add them. When parameters are
 * set, tags come from InitFullTags if that is non-empty, otherwise from InitTags. InitTags strings
 * are resolved through a cached TagService lookup, and plain tags are built from the strings if
 * that lookup throws. When FillTagSubscriptionStates is on, tags whose Id matches an active
 * subscription are then flagged as subscribed. Clicks are forwarded through TagClicked, and OnAdd
 * opens a tag search dialog that adds the picked tag. When either input is non-empty, Tags is
 * rebuilt on every parameter set, which discards removals and additions made in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Shared.Modals;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Shared.Components.Tags;

public partial class TagCollection
{
    /// <summary>
    /// Class strings returned by GetTagStyle for each layout; other layout values get an empty
    /// string.
    /// </summary>
    private const string TagStyleFloat = "mr-8 mb-8 left";
    private const string TagStyleFlex = "mr-8";

    #region Parameters

    [Inject]
    public required IDialogService DialogService { get; set; }

    [Inject]
    public required ITagService TagService { get; set; }

    [Inject]
    public required CacheState CacheState { get; set; }

    [Inject]
    public required IUserStateService UserStateService { get; set; }

    [Inject]
    public required IServiceScopeFactory ServiceScopeFactory { get; set; }

    [Parameter]
    public bool IsEdit { get; set; }

    [Parameter]
    public bool FillTagSubscriptionStates { get; set; }

    private bool _isLink = true;

    [Parameter]
    public bool IsLink
    {
        // Reads false whenever IsEdit is true, whatever value was assigned; the stored value
        // applies again once IsEdit is false.
        get => _isLink && !IsEdit;
        set => _isLink = value;
    }

    [Parameter]
    public TagCollectionLayout Layout { get; set; } = TagCollectionLayout.Float;

    [Parameter]
    public EventCallback<Tag> TagClicked { get; set; }

    [Parameter]
    public string[]? InitTags { get; set; }

    [Parameter]
    public ICollection<Tag>? InitFullTags { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// A HashSet, so tags that are equal under Tag's equality appear only once.
    /// </summary>
    public HashSet<Tag> Tags { get; private set; } = new();

    #endregion

    #region Public methods

    protected override async Task OnParametersSetAsync()
    {
        // InitFullTags wins over InitTags; if both are null or empty, Tags keeps its previous
        // contents.
        if (InitFullTags is not null && InitFullTags.Count > 0)
        {
            Tags = new HashSet<Tag>(InitFullTags);
        }
        else if (InitTags is not null && InitTags.Length > 0)
        {
            try
            {
                // The cache key keeps the given order, so ["a","b"] and ["b","a"] are cached
                // separately as "/full_tags_a,b" and "/full_tags_b,a".
                var tags = await CacheState.Get("/full_tags_" + string.Join(",", InitTags), async () => await TagService.Get(InitTags));
                Tags = new HashSet<Tag>(tags);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Fallback tags carry only Value, so the load failure shows up as tags without
                // other data.
                Tags = new HashSet<Tag>(InitTags.Select(t => new Tag { Value = t }));
            }
        }

        // Also runs when Tags was kept from an earlier call; it only sets IsSubscribed to true and
        // never clears it.
        if (FillTagSubscriptionStates)
        {
            try
            {
                var activeSubs = App.ActiveTagSubscriptions;
                if (activeSubs is not null)
                {
                    // The Ids go into a set so that each tag is checked with a hash lookup instead
                    // of a scan of the subscriptions.
                    var activeSubIds = new HashSet<int>(activeSubs.Select(e => e.Id));
                    foreach (var tag in Tags)
                    {
                        if (activeSubIds.Contains(tag.Id))
                        {
                            tag.IsSubscribed = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; tags flagged before the exception stay flagged.
                Console.WriteLine($"{nameof(TagCollection)}->{nameof(OnParametersSetAsync)} : {e.Message}");
            }
        }

        await base.OnParametersSetAsync();
    }

    #endregion

    #region Private methods

    private Tag[] GetNonTypedTags()
    {
        // Null and TagType.None both count as untyped, so together with GetTagsByType every tag
        // falls into exactly one group.
        return Tags.Where(e => e.Type is null or TagType.None).ToArray();
    }

    private Tag[] GetTagsByType(TagType type)
    {
        return Tags.Where(e => e.Type == type).ToArray();
    }

    private string GetTagStyle()
    {
        return Layout switch
        {
            TagCollectionLayout.Flex => TagStyleFlex,
            TagCollectionLayout.Float => TagStyleFloat,
            _ => string.Empty
        };
    }

    #endregion

    #region Event handlers

    private async void SelectTag(Tag tag)
    {
        await TagClicked.InvokeAsync(tag);
        if (IsEdit)
        {
            // Removal happens only after the callback has finished, and it changes Tags in place.
            Tags.Remove(tag);
        }
    }

    private void OnAdd()
    {
        DialogService.OpenTagSearch(
            new TagSearchDialogData { CanCreateCustomTag = true },
            tag =>
            {
                // Already-present tags are skipped, but StateHasChanged still runs so the dialog
                // result is re-rendered either way.
                if (!Tags.Contains(tag))
                {
                    Tags.Add(tag);
                }

                StateHasChanged();
            });
    }

    #endregion
}
