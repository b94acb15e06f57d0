using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Shared.Components.Tags;
using Board2.Shared.Models.Tags;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

/// <summary>
/// Shows tags related to the tag passed as Data and navigates to the one the user picks.
/// </summary>
public class RelatedTagsDialog 
    : Renrorix.Blazor.UI.Controls.Modals.DialogWithData<Tag>
{
    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<div class=\"b-dialog-header\">Related tags</div>\n");
        __builder.OpenElement(1, "div");
        __builder.AddAttribute(2, "class", "b-dialog-content dialog-content scrollbar");
        __builder.OpenComponent<TagsRelated>(3);
        __builder.AddAttribute(4, "Tag", RuntimeHelpers.TypeCheck<Tag>(Data));
        // TagsRelated reports the chosen tag through this callback; the dialog itself never lists
        // tags.
        __builder.AddAttribute(5, "TagSelected", RuntimeHelpers.TypeCheck<EventCallback<Tag>>(EventCallback.Factory.Create<Tag>((object) this, OnTagSelected)));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(6, "\n");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "b-dialog-actions");
        __builder.OpenComponent<Renrorix.Blazor.UI.Controls.Components.AppIconButton>(9);
        __builder.AddAttribute(10, "CssClass", "b-card_row-arrow");
        __builder.AddAttribute(11, "Icon", "close");
        __builder.AddAttribute(12, "Click", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create((object) this, new Action(Close))));
        __builder.CloseComponent();
        __builder.CloseElement();
    }
    
    /// <summary>
    /// Navigates without closing this dialog.
    /// </summary>
    private void OnTagSelected(Tag tag)
    {
        NavigationManager.NavigateTo(UrlHelper.GetUrl(tag));
    }
}
