/*
 * Renders an admin card that shows a tag group id above an editable TagGroup child, with a "Save
 * changes" button that appears only while the child reports unsaved changes. The child's OnChanged
 * callback re-renders this component. The captured Control reference lets that render read
 * HasChanges and bind SaveChanges, so the button can appear only on a render after the first.
 */
using Board2.Blazor.ClientApp.Shared.Components.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Admin;

public class AdminTagGroup : ComponentBase
{
    [Parameter, EditorRequired] public required string TagGroupId { get; set; }

    /// <summary>
    /// Stays null until the reference capture below runs after the child is first rendered, so code
    /// reading it must allow null.
    /// </summary>
    public TagGroup? Control { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-card card");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "p-8");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "mb-12");
        builder.OpenElement(6, "span");
        builder.AddAttribute(7, "class", "b-text-primary");
        builder.AddContent(8, "Tag group : ");
        builder.AddContent(9, TagGroupId);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<TagGroup>(10);
        builder.AddAttribute(11, "IsEdit", true);
        // Re-rendering on each child change is what makes the HasChanges check below run again;
        // without it the save button would not show up after an edit.
        builder.AddAttribute(12, "OnChanged", EventCallback.Factory.Create(this, StateHasChanged));
        builder.AddAttribute(13, "TagGroupId", TagGroupId);
        builder.AddComponentReferenceCapture(14, value => Control = (TagGroup)value);
        builder.CloseComponent();
        builder.CloseElement();

        // On the first render Control is still null, so this block is skipped even if the child
        // already has changes.
        if (Control != null && Control.HasChanges)
        {
            builder.AddMarkupContent(15, "<div class=\"divider\"></div>");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "p-8");
            builder.OpenComponent<AppChipButton>(18);
            builder.AddAttribute(19, "Title", "Save changes");
            // The callback is bound to the child instance captured at this render.
            builder.AddAttribute(20, "Click", EventCallback.Factory.Create(this, Control.SaveChanges));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
