/*
 * Renders one fixed, empty div styled with Bootstrap's secondary alert classes and a top margin.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Shared
{
    public class SurveyPrompt : ComponentBase
    {
        [Parameter]
        public string? Title { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"alert alert-secondary mt-4\"></div>");
        }
    }
}
