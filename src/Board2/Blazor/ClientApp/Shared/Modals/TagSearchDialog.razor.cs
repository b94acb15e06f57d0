/*
 * Runs a dialog for searching tags and returns the chosen tag as the dialog result. It shows
 * server matches from TagService next to a history of earlier picks kept in application storage.
 * Setting SearchText collapses the full history view, filters the history in memory and starts a
 * server search. Blank text falls back to a cached initial tag list. OnInitializedAsync has to
 * load the history first, because the history filter returns nothing until it does. Picking or
 * creating a tag moves that tag to the front of the stored history and then passes it to Result.
 */
using Board2.Shared.Dto.Tags;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Board2.Shared.Extensions;
using Board2.Shared.Models.Tags;
using LibApplicationStorage.Common;
using Microsoft.JSInterop;
using Renrorix.Blazor.UI.Controls.Modals;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class TagSearchDialogData
{
	public required bool CanCreateCustomTag { get; init; }
}

public partial class TagSearchDialog : DialogWithDataAndResult<TagSearchDialogData, Tag>
{
    /// <summary>
    /// Stored history is cut to this many entries, and the oldest entries are dropped first.
    /// </summary>
    private const int MAX_HISTORY_ITEMS = 100;
    private const int MAX_HISTORY_TO_SHOW = 5;
    /// <summary>
    /// Fetched once per dialog instance and reused each time the search text becomes blank.
    /// </summary>
    private List<Tag>? _initialTags;

    [Inject] public required ITagService TagService { get; set; }

    [Inject] public required IApplicationStorage ApplicationStorage { get; set; }
    [Inject] public required IJSRuntime JsRuntime { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }

    public List<Tag> Items { get; set; } = new List<Tag>();
    public bool ShowAllHistoryItems { get; set; } = false;

    public bool NoMatches { get; set; } = false;

    private string? _searchText = null;

    public string? SearchText
    {
        get => _searchText;
        set
         {
             ShowAllHistoryItems = false;

            _searchText = value;
            // Not awaited: the setter returns before results arrive, and Search calls
            // StateHasChanged itself.
            Search(value!);
         } 
    }

    /// <summary>
    /// Runs fire-and-forget from the SearchText setter, so overlapping searches can finish in any
    /// order; a search whose text is no longer the current one leaves Items alone.
    /// </summary>
    private async void Search(string value)
    {
        // The history filter is synchronous, so it updates before the server replies.
        CurrentHistoryItems = GetHistoryBySearchString(value ?? string.Empty);

        if (string.IsNullOrWhiteSpace(value))
        {
            Items.Clear();
            Items.AddRange((await GetInitialTags()));
            NoMatches = false;
        }
        else
        {
            // Example: the user types "ca" and then "cat". If the reply for "ca" arrives last, its
            // value "ca" differs from _searchText "cat", so the next line returns and Items is
            // left alone.
            var items = await TagService.Search(_searchText?.FormatTagFromUrl());
            if (value != _searchText) return;
            NoMatches = items.Count == 0;

            Items.Clear();
            Items.AddRange(items);
        }

        StateHasChanged();
    }

    /// <summary>
    /// Splits value on searchText, which is case-sensitive and ordinal, and joins the HTML-encoded
    /// pieces with a bold span. For example, "cat food" with "cat" gives "&lt;span
    /// class=\"bold\"&gt;cat&lt;/span&gt; food". "Cat food" gets no highlight.
    /// </summary>
    private static MarkupString HighlightSearchText(string value, string searchText)
    {
        var highlighted = $@"<span class=""bold"">{WebUtility.HtmlEncode(searchText)}</span>";
        var parts = value.Split(searchText).Select(e => WebUtility.HtmlEncode(e));
        return (MarkupString) string.Join(highlighted, parts);
    }

    public Tag[]? AllHistoryItems { get; set; }

    public Tag[]? CurrentHistoryItems { get; set; }

    private async Task SelectTag(Tag tag)
    {
        // The pick is saved to history before Result hands the tag back.
        await AddHistory(tag);
        Result(tag);
    }

    protected override async Task OnInitializedAsync()
    {
        _searchText = null;
        // Left unawaited so the initial tag fetch overlaps with reading the history.
        var tags = GetInitialTags();
        // Must be set before the next line, since GetHistoryBySearchString returns empty while
        // AllHistoryItems is null.
        AllHistoryItems = await GetHistory();
        CurrentHistoryItems = GetHistoryBySearchString(string.Empty);
        ShowAllHistoryItems = false;

        Items.Clear();
        Items.AddRange((await tags));

        StateHasChanged();

        try
        {
            // Focus waits 100 ms after the first render. Focus failures are only logged.
            await Task.Delay(100);
            await JsRuntime.InvokeVoidAsync("focusElement", "searchInput");
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        await base.OnInitializedAsync();
    }

    private async Task<List<Tag>> GetInitialTags()
    {
        if (_initialTags != null)
        {
            return _initialTags;
        }

        _initialTags = await TagService.GetInitialTags();
        return _initialTags;
    }

    /// <summary>
    /// Changing this key leaves any previously stored history unread.
    /// </summary>
    public const string HISTORY_TAGS_KEY = "history_tags3";

    private async Task<Tag[]> GetHistory()
    {
        // A missing entry comes back as null and is turned into an empty array below.
        var historyItems = await ApplicationStorage.Get<Tag[]>(HISTORY_TAGS_KEY);
        if (historyItems != null)
        {
            return historyItems;
        }
        return Array.Empty<Tag>();
    }

    private Tag[] GetHistoryBySearchString(string searchText)
    {
        if (AllHistoryItems == null)
        {
            return Array.Empty<Tag>();
        }

        searchText = searchText.ToLower();
        if (string.IsNullOrWhiteSpace(searchText))
        {
            return AllHistoryItems;
        }

        // Both the search text and the tag values are lowercased, so the match ignores case.
        return AllHistoryItems.Where(e => e.Value.ToLower().Contains(searchText)).ToArray();
    }

    private async Task RemoveHistory(Tag tag)
    {
        // Reads the current stored list instead of AllHistoryItems, removes every entry with this
        // Id, saves it and then updates both in-memory arrays.
        var previousValues = (await ApplicationStorage.Get<Tag[]>(HISTORY_TAGS_KEY) ?? Array.Empty<Tag>()).Where(e => e.Id != tag.Id);
        var toSave = previousValues.Take(MAX_HISTORY_ITEMS).ToList();

        await ApplicationStorage.Save(HISTORY_TAGS_KEY, toSave, false);

        AllHistoryItems = toSave.ToArray();

        if (CurrentHistoryItems != null)
        {
            // Filters the visible list in place rather than running the search filter again, so
            // its order is kept.
            CurrentHistoryItems = CurrentHistoryItems.Where(e => e.Id != tag.Id).ToArray();
        }
    }

    private async Task AddHistory(Tag tag)
    {
        // Removing the tag's Id before inserting it at the front moves a repeated pick to the top.
        // For example, [B, A, C] plus A gives [A, B, C]. AllHistoryItems is not updated here.
        var previousValues = (await ApplicationStorage.Get<Tag[]>(HISTORY_TAGS_KEY) ?? Array.Empty<Tag>()).Where(e => e.Id != tag.Id).ToList();
        previousValues.Insert(0, tag);

        var toSave = previousValues.Take(MAX_HISTORY_ITEMS).ToList();

        await ApplicationStorage.Save(HISTORY_TAGS_KEY, toSave, false);
    }

    private void CreateTag(string? text)
    {
        // Blank text is ignored, so no create dialog opens.
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        var formattedText = text.FormatTagFromUrl()!;
        // When CreateTagDialog returns a tag, it is added to history and returned as this dialog's
        // result, just as SelectTag does.
        DialogService.Open<CreateTagDialog, string, Tag>(formattedText, async tag =>
        {
            await AddHistory(tag);
            Result(tag);
        });
    }
}
