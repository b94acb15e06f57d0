/*
 * Renders a centered prompt for visitors who must sign in: the Text parameter as a title, then a
 * primary Sign up button and a primary Sign in button with OR between them. Each button sits
 * inside a plain anchor to /auth/sign-up or /auth/sign-in, so the link's href does the navigation,
 * not a Click handler on AppButton.
 */
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class AuthNeeded : ComponentBase
{
    /// <summary>
    /// Title shown above the buttons; when null the title div is still rendered, only empty.
    /// </summary>
    [Parameter] public string? Text { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "center-container");
        builder.AddAttribute(2, "b-aewhl3ov3t");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "con");
        builder.AddAttribute(5, "b-aewhl3ov3t");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "b-text-primary title");
        builder.AddAttribute(8, "b-aewhl3ov3t");
        builder.AddContent(9, Text);
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n        ");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "actions");
        builder.AddAttribute(13, "b-aewhl3ov3t");
        builder.OpenElement(14, "a");
        builder.AddAttribute(15, "href", "/auth/sign-up");
        builder.AddAttribute(16, "class", "b-link");
        builder.AddAttribute(17, "b-aewhl3ov3t");
        // No Click is passed, so clicking the button relies on the surrounding anchor to navigate.
        builder.OpenComponent<AppButton>(18);
        builder.AddAttribute(19, "Text", "Sign up");
        builder.AddAttribute(20, "Style", AppButtonStyle.Primary);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n\n            ");
        builder.AddMarkupContent(22, "<span class=\"ml-12 mr-12 b-text-secondary\" b-aewhl3ov3t>OR</span>\n\n            ");
        builder.OpenElement(23, "a");
        builder.AddAttribute(24, "href", "/auth/sign-in");
        builder.AddAttribute(25, "class", "b-link");
        builder.AddAttribute(26, "b-aewhl3ov3t");
        builder.OpenComponent<AppButton>(27);
        builder.AddAttribute(28, "Text", "Sign in");
        builder.AddAttribute(29, "Style", AppButtonStyle.Primary);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
