/*
 * Creates a tag from the string passed in as Data and returns the created Tag as the dialog's
 * result. It shows the text, one chip per TagType value with the current Type marked, an error
 * area, and confirm and close buttons. Clicking a chip sets Type, and the re-render moves the
 * check mark. Confirming sends Data and Type with the current user's id to the tag service and
 * passes the returned tag to Result. Errors show a toast and leave the dialog open.
 */
using Board2.Blazor.ClientApp.Helpers;
using Renrorix.Blazor.UI.Controls.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Tags;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class CreateTagDialog 
    : DialogWithDataAndResult<string, Tag>
{
    [Inject]
    public required ITagService TagService { get; set; }
    
    [Inject]
    public required IToastService ToastService { get; set; }
    
    [Inject]
    public required IUserStateService UserStateService { get; set; }
    
    /// <summary>
    /// Starts as TagType.Default; only the chip clicks change it.
    /// </summary>
    public TagType Type { get; set; } = TagType.Default;
    
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"b-dialog-header\">Create Tag</div>\n\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "b-dialog-content");
        builder.OpenElement(3, "span");
        builder.AddAttribute(4, "class", "b-text-primary");
        builder.AddContent(5, Data);
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n\n    ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "flow-root mt-8");
        // Inside the loop every chip reuses sequence numbers 9 to 14, as Blazor expects for loops,
        // so chips are matched by position between renders.
        TagType[] tagTypes = TagTypeExtensions.GetValues();
        for (int index = 0; index < tagTypes.Length; ++index)
        {
            // Copying into a loop-local gives each click lambda its own value. Capturing index
            // instead would share one variable, which equals tagTypes.Length after the loop, so a
            // click would read past the end of the array.
            var type = tagTypes[index];
            builder.OpenComponent<AppChip>(9);
            builder.AddAttribute(10, "Title", type.ToStringFast());
            builder.AddAttribute(11, "InnerClass", "mr-8 mb-8 left");
            builder.AddAttribute(12, "Selected", type == Type);
            // Only the selected chip gets the "done" end icon; the others get null.
            builder.AddAttribute(13, "IconEnd", type == Type ? "done" : null);
            // Created with this as receiver, so Blazor re-renders after ChangeType, which
            // refreshes Selected and IconEnd on every chip.
            builder.AddAttribute(14, "Click", EventCallback.Factory.Create(this, () => ChangeType(type)));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(15, "\n\n    ");
        builder.OpenComponent<FormError>(16);
        builder.AddAttribute(17, "Error", Error);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n<div class=\"divider\"></div>\n");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "b-dialog-actions");
        builder.OpenComponent<AppIconButton>(21);
        builder.AddAttribute(22, "CssClass", "b-card_row-arrow ml-8");
        builder.AddAttribute(23, "Icon", "done");
        builder.AddAttribute(24, "Click", EventCallback.Factory.Create(this, Submit));
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\n    ");
        builder.OpenComponent<AppIconButton>(26);
        builder.AddAttribute(27, "CssClass", "b-card_row-arrow");
        builder.AddAttribute(28, "Icon", "close");
        builder.AddAttribute(29, "Click", EventCallback.Factory.Create(this, Close));
        builder.CloseComponent();
        builder.CloseElement();
    }
    
    private void ChangeType(TagType type)
    {
        Type = type;
    }

    private async Task Submit()
    {
        // With no user in state, confirming does nothing and the dialog stays open.
        var user = UserStateService.User;
        if(user == null)
            return;
        
        // Ignores a second click while a create request is still running.
        if(IsLoading)
            return;
        
        IsLoading = true;

        try
        {
            var tag = await TagService.Create(new CreateTagRequest
            {
                Value = Data,
                Type = Type
            }, user.Id);
            
            // Reached only when Create returned without throwing; a failed request produces no
            // result.
            Result(tag);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
        finally
        {
            IsLoading = false;
        }
    }
}
