/*
 * Lays out a card with a background area whose height is a percentage of its width, a 128 px
 * avatar wrapped in UserLink, and caller-supplied fragments for actions, title, subtitle,
 * description, content and bottom actions. GetStyle builds the background area's inline style from
 * BackgroundImageRatio and, when it is set, BackgroundImage.
 */
using Board2.Blazor.ClientApp.Shared.Components.Users;
using Board2.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class ImageCard : ComponentBase
{
    [Parameter] public string? BackgroundImage { get; set; }
    [Parameter] [EditorRequired] public User User { get; set; }
    /// <summary>
    /// Used as padding-bottom, which CSS resolves against the element's width, so the default 40
    /// makes the background 40% as tall as it is wide.
    /// </summary>
    [Parameter] public int BackgroundImageRatio { get; set; } = 40;
    [Parameter] public RenderFragment? Actions { get; set; }
    [Parameter] public RenderFragment? Title { get; set; }
    [Parameter] public RenderFragment? SubTitle { get; set; }
    [Parameter] public RenderFragment? Description { get; set; }
    [Parameter] public RenderFragment? Content { get; set; }
    [Parameter] public RenderFragment? BottomActions { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card b-card");
        builder.AddAttribute(2, "b-hpsmzpaar2");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "background");
        builder.AddAttribute(5, "style", GetStyle());
        builder.AddAttribute(6, "b-hpsmzpaar2");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "user-avatar");
        builder.AddAttribute(9, "b-hpsmzpaar2");
        builder.OpenComponent<UserLink>(10);
        builder.AddAttribute(11, "User", User);
        // The avatar is passed as UserLink's ChildContent, so it appears wherever UserLink places
        // its content; the same User feeds both.
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(childBuilder =>
        {
            childBuilder.OpenComponent<AppUserAvatar>(13);
            childBuilder.AddAttribute(14, "CssClass", "avatar");
            childBuilder.AddAttribute(15, "User", User);
            childBuilder.AddAttribute(16, "Size", 128);
            childBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n\n    ");
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "content");
        builder.AddAttribute(20, "b-hpsmzpaar2");
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "actions");
        builder.AddAttribute(23, "b-hpsmzpaar2");
        // Actions, Title and SubTitle keep their wrappers even when null, so the layout stays the
        // same with or without them.
        builder.AddContent(24, Actions);
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n        ");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "header");
        builder.AddAttribute(28, "b-hpsmzpaar2");
        builder.OpenElement(29, "span");
        builder.AddAttribute(30, "class", "title");
        builder.AddAttribute(31, "b-hpsmzpaar2");
        builder.AddContent(32, Title);
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n            ");
        builder.OpenElement(34, "span");
        builder.AddAttribute(35, "class", "subtitle");
        builder.AddAttribute(36, "b-hpsmzpaar2");
        builder.AddContent(37, SubTitle);
        builder.CloseElement();
        builder.CloseElement();
        // Only Description's wrapper is left out when its fragment is null.
        if (Description != null)
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "description");
            builder.AddAttribute(40, "b-hpsmzpaar2");
            builder.AddContent(41, Description);
            builder.CloseElement();
        }
        // Content goes straight into the content div, while BottomActions below sits outside it as
        // the card's last child.
        builder.AddContent(42, Content);
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n    \n    ");
        builder.AddContent(44, BottomActions);
        builder.CloseElement();
    }

    private string GetStyle()
    {
        // E.g. ratio 40 with no image gives "padding-bottom: 40%; ", because the null from
        // GetBackgroundImageStyle interpolates as nothing.
        return $"padding-bottom: {BackgroundImageRatio}%; {GetBackgroundImageStyle()}";
    }

    private string? GetBackgroundImageStyle()
    {
        if (string.IsNullOrWhiteSpace(BackgroundImage)) return null;
        return $"background-image: url(\"{BackgroundImage}\");";
    }
}
