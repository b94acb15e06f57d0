/*
 * Renders a header bar with a centred title, preceded by a back-arrow link to BackUrl only when
 * BackUrl is set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Headers;

public class BackHeader : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute on each element so that the component's scoped CSS selectors
    /// match it; the same token also appears literally inside the back icon's markup.
    /// </summary>
    private const string ScopeId = "b-j6i0a2gv68";

    [Parameter] public string? BackUrl { get; set; }
    [Parameter] public string Title { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "con");
        builder.AddAttribute(2, ScopeId);

        // A null BackUrl omits the link; an empty string still renders one.
        if (this.BackUrl != null)
        {
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "class", "a-back b-hover");
            builder.AddAttribute(5, "href", this.BackUrl);
            builder.AddAttribute(6, ScopeId);
            builder.AddMarkupContent(7,
                "<span class=\"material-icons\" translate=\"no\" b-j6i0a2gv68>\n                arrow_back\n            </span>");
            builder.CloseElement();
        }

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "header-center");
        builder.AddAttribute(10, ScopeId);
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "title");
        builder.AddAttribute(13, ScopeId);
        // AddContent writes Title as text, so any markup in it is encoded and not rendered.
        builder.AddContent(14, this.Title);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
