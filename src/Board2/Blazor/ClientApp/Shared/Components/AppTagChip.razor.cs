/*
 * Renders a tag as a chip, wrapped in an anchor to the tag's URL when IsLink is set. Both branches
 * pass the chip the same title, disabled flag, close flag, end icon, combined CSS class and click
 * handler. A click is forwarded to the Click callback with the tag, unless Disabled is set.
 */
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Components;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class AppTagChip : ComponentBase
{
    [EditorRequired]
    [Parameter]
    public Tag Tag { get; set; } = null!;

    [Parameter]
    public string? CssClass { get; set; }

    [Parameter]
    public bool Disabled { get; set; }

    [Parameter]
    public EventCallback<Tag> Click { get; set; }
    
    [Parameter]
    public bool IsLink { get; set; }
    
    [Parameter]
    public bool CanRemove { get; set; }

    /// <summary>
    /// Each branch has its own sequence numbers, so switching IsLink makes the diff replace the
    /// chip rather than patch it across the anchor wrapper.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (IsLink)
        {
            builder.OpenElement(0, "a");
            builder.AddAttribute(1, "href", GetUrl());
            builder.AddAttribute(2, "class", "b-link");
            builder.OpenComponent<AppChip>(3);
            builder.AddAttribute(4, "Title", Tag.Value);
            builder.AddAttribute(5, "Disabled", Disabled);
            builder.AddAttribute(6, "InnerClass", GetInnerClass());
            builder.AddAttribute(7, "Click", EventCallback.Factory.Create(this, TagClicked));
            builder.AddAttribute(8, "CanClose", CanRemove);
            builder.AddAttribute(9, "IconEnd", GetIconEnd());
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<AppChip>(10);
        builder.AddAttribute(11, "Title", Tag.Value);
        builder.AddAttribute(12, "Disabled", Disabled);
        builder.AddAttribute(13, "InnerClass", GetInnerClass());
        builder.AddAttribute(14, "Click", EventCallback.Factory.Create(this, TagClicked));
        builder.AddAttribute(15, "CanClose", CanRemove);
        builder.AddAttribute(16, "IconEnd", GetIconEnd());
        builder.CloseComponent();
    }

    private async Task TagClicked()
    {
        // The check happens here as well as through the chip's Disabled attribute, so a disabled
        // tag never reaches the Click callback.
        if (Disabled) return;
        await Click.InvokeAsync(Tag);
    }

    /// <summary>
    /// Only subscribed tags get an end icon; null leaves the chip without one.
    /// </summary>
    private string? GetIconEnd() => Tag.IsSubscribed ? "notifications_active" : null;

    public string GetUrl() => UrlHelper.GetUrl(Tag);

    /// <summary>
    /// Null parts concatenate as empty strings, so CssClass null with no type gives " ", and
    /// CssClass "x" with a type gives "x b-chip-color_…".
    /// </summary>
    private string GetInnerClass() => CssClass + " " + GetTypeClass();

    private string? GetTypeClass()
    {
        if (!Tag.Type.HasValue)
        {
            return null;
        }

        // The type value's ToString is lowercased, so a value printing as "Art" would give
        // "b-chip-color_art".
        return "b-chip-color_" + Tag.Type.ToString()?.ToLower();
    }
}
