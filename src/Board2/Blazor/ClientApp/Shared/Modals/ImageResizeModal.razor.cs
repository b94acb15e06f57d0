/*
 * Drives a JavaScript image resizer from a modal body that holds a hidden file input and an
 * element with id resizer. Clicking Select file runs the resizer with the given Viewport. When the
 * file input reports a change, ImageSelected becomes true, the select button disappears and a done
 * button appears. Done asks the JS side for the cropped result as a stream reference and hands it
 * to the parent through ImageDone. Close only raises OnClose, so closing is left to the parent.
 */
using System;
using System.Threading.Tasks;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Models;
using Renrorix.Blazor.UI.Controls.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Shared.Modals
{
    public class ImageResizeModal : ComponentBase
    {
        private const string CssScope = "b-b7lx5joruh";

        [Inject] public required IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// Receives the result of Done; the parent decides what to do with the image.
        /// </summary>
        [Parameter] public EventCallback<IJSStreamReference> ImageDone { get; set; }
        [Parameter] public EventCallback OnClose { get; set; }
        
        /// <summary>
        /// Must be set by the parent; the same viewport is given to both resizer calls.
        /// </summary>
        [Parameter, EditorRequired] 
        public ResizerViewport Viewport { get; set; } = null!;

        /// <summary>
        /// Set once a file is picked and never reset here, so the select button stays hidden for
        /// the rest of the component's life.
        /// </summary>
        public bool ImageSelected { get; set; }

        /// <summary>
        /// Any failure of the JS call is written to the console and swallowed, and the modal stays
        /// on the select screen.
        /// </summary>
        public async Task SelectFile()
        {
            try
            {
                await JsRuntime.ExecuteResizer(Viewport);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Rendered only once ImageSelected is true; the JS result is passed on to the parent as it
        /// comes.
        /// </summary>
        public async Task Done()
        {
            var result = await JsRuntime.GetResizerResult(Viewport);
            
            await ImageDone.InvokeAsync(result);
        }

        /// <summary>
        /// Runs on the input's onchange; the event's value is not read, only the fact that a file
        /// was chosen, and the following render swaps the select button for the done button.
        /// </summary>
        private void OnImageChanged(ChangeEventArgs args)
        {
            ImageSelected = true;
        }

        private void Close()
        {
            OnClose.InvokeAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", "file");
            builder.AddAttribute(2, "id", "file");
            builder.AddAttribute(3, "accept", "image/*");
            builder.AddAttribute(4, "style", "display: none;");
            builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnImageChanged));
            builder.AddAttribute(6, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(7, "\n");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "container");
            builder.AddAttribute(10, CssScope);

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "resizer-container");
            builder.AddAttribute(13, CssScope);
            // The resizer element below is rendered in both states; only the select button above
            // it depends on ImageSelected.
            if (!ImageSelected)
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "center-container full-size");
                builder.AddAttribute(16, CssScope);
                builder.OpenComponent<AppButton>(17);
                builder.AddAttribute(18, "Text", "Select file");
                builder.AddAttribute(19, "Click", EventCallback.Factory.Create(this, SelectFile));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.AddMarkupContent(20, "<div id=\"resizer\" b-b7lx5joruh></div>");
            builder.CloseElement();

            builder.AddMarkupContent(21, "\n\n    <div class=\"divider\" b-b7lx5joruh></div>\n    ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "b-dialog-actions");
            builder.AddAttribute(24, CssScope);
            // The done button appears only after a file is chosen, while the close button is
            // always there.
            if (ImageSelected)
            {
                builder.OpenComponent<AppIconButton>(25);
                builder.AddAttribute(26, "CssClass", "b-card_row-arrow ml-8");
                builder.AddAttribute(27, "Icon", "done");
                builder.AddAttribute(28, "Click", EventCallback.Factory.Create(this, Done));
                builder.CloseComponent();
            }
            builder.OpenComponent<AppIconButton>(29);
            builder.AddAttribute(30, "CssClass", "b-card_row-arrow");
            builder.AddAttribute(31, "Icon", "close");
            builder.AddAttribute(32, "Click", EventCallback.Factory.Create(this, Close));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
