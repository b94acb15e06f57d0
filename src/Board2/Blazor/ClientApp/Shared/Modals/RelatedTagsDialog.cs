/*
 * Shows the tags related to the tag passed in as Data through the TagsRelated component, and
 * navigates to the address of whichever tag is picked. The only button is close. Picking a tag
 * navigates without calling Close.
 */
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Shared.Components.Tags;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class RelatedTagsDialog 
    : DialogWithData<Tag>
{
    [Inject]
    public required NavigationManager NavigationManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"b-dialog-header\">Related tags</div>\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "b-dialog-content dialog-content scrollbar");
        builder.OpenComponent<TagsRelated>(3);
        builder.AddAttribute(4, "Tag", Data);
        // TagsRelated raises TagSelected with the chosen tag, and this dialog handles the
        // navigation itself.
        builder.AddAttribute(5, "TagSelected", EventCallback.Factory.Create<Tag>(this, OnTagSelected));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(9);
        builder.AddAttribute(10, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(11, "Icon", "close");
        builder.AddAttribute(12, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
    
    private void OnTagSelected(Tag tag)
    {
        // UrlHelper.GetUrl turns the picked tag into the address passed to the navigation manager.
        NavigationManager.NavigateTo(UrlHelper.GetUrl(tag));
    }
}
