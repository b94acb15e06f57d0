/*
 * Holds parameters for a tag list: a required tag collection, optional leading content, a click
 * callback and a show-all threshold defaulting to 8, with ShowAllTags as expand state.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Board2.Shared.Models.Tags;

namespace Board2.Blazor.ClientApp.Shared.Components.Tags;

public partial class TagList
{
    #region Parameters

    [Parameter, EditorRequired]
    public ICollection<Tag> Tags { get; set; }
    
    [Parameter]
    public bool IsLink { get; set; }
    
    [Parameter]
    public RenderFragment? ContentBefore { get; set; }

    [Parameter]
    public int TagCountBeforeShowAll { get; set; } = 8;

    [Parameter]
    public EventCallback<Tag> TagClicked { get; set; }

    #endregion

    #region Properties

    public bool ShowAllTags { get; set; }

    #endregion

    #region Public methods

    protected override void OnParametersSet()
    {
        // Collapses the list whenever the parent supplies parameters again, so an expanded list
        // resets on re-render.
        ShowAllTags = false;
        base.OnParametersSet();
    }

    #endregion
}
