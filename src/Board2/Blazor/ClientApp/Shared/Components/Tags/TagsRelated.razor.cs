/*
 * Loads the tags related to the given Tag each time parameters are set and flattens them into
 * RelatedTagsList. The result is cached per tag value, and ITagService is resolved from a fresh DI
 * scope for each load. IsLoading brackets the load, a thrown exception becomes Error, and clicked
 * tags are forwarded through TagSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Board2.Blazor.ClientApp.Services;
using Board2.Shared.Dto.Tags;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Tags;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Shared.Components.Tags;

public partial class TagsRelated
{
    #region Parameters

    [Parameter, EditorRequired]
    public Tag Tag { get; set; } = null!;

    [Inject]
    public required IServiceScopeFactory ScopeFactory { get; set; }

    [Inject]
    public required CacheState CacheState { get; set; }

    [Parameter]
    public EventCallback<Tag> TagSelected { get; set; }

    #endregion

    #region Properties

    public string? Error { get; set; }

    public bool IsLoading { get; set; }

    public List<Tag>? RelatedTagsList { get; set; }

    #endregion

    #region Public methods

    protected override async Task OnParametersSetAsync()
    {
        try
        {
            IsLoading = true;
            Error = null;

            var relatedTags = await TryGetRelatedTags();
            if (relatedTags is not null)
            {
                // The response is enumerated as key-value pairs whose values are tag lists, and
                // SelectMany concatenates them in order; on a null response the previous list
                // stays.
                RelatedTagsList = relatedTags.SelectMany(kvp => kvp.Value).ToList();
            }
        }
        catch (Exception e)
        {
            // Error is cleared at the start of each load, so a later successful load shows again.
            Error = e.Message;
        }
        finally
        {
            IsLoading = false;
        }

        await base.OnParametersSetAsync();
    }

    private async Task<GetRelatedTagsResponse?> TryGetRelatedTags()
    {
        // The scope is disposed when this method returns, after the awaited cache call has
        // completed.
        using var scope = ScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ITagService>();
        // The cache key uses the raw Tag.Value, while the service receives the FormatTagFromUrl
        // form of it.
        return await CacheState.Get("/related_tags_" + Tag.Value,
            async () => await service.GetRelatedTags(Tag.Value.FormatTagFromUrl()));
    }

    #endregion

    #region Event handlers

    private async void OnTagClicked(Tag tag)
    {
        await TagSelected.InvokeAsync(tag);
    }

    #endregion
}
