/*
 * Shows a fixed loading indicator with a title; it has no parameters or state, so every render
 * produces the same markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class ApplicationInitLoading : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"container\" id=\"blazor-loading\" b-6c33f68sbv><div class=\"b-button-loading mr-12\" b-6c33f68sbv></div>\n    <span class=\"title\" b-6c33f68sbv>Application is loading...</span></div>");
    }
}
