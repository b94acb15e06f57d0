/*
 * Shows a small action menu for one post with two buttons. One downloads the post's file through a
 * JavaScript helper. The other closes the menu and opens a report dialog for the same post. The
 * post arrives as the dialog's Data, and each action reads it when it is clicked.
 */
using System;
using System.Threading.Tasks;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Core.Models;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class PostActionsDialog : DialogWithData<Post>
{
    [Inject] public required IToastService ToastService { get; set; }
    [Inject] public required IDialogService DialogService { get; set; }
    [Inject] public required IJSRuntime JsRuntime { get; set; }
    [Inject] public required IPostFileResolver FileResolver { get; set; }


    private async Task Download()
    {
        // Videos download their source file. Every other post type falls back to the preview file,
        // so for images the preview is the file the user receives.
        var fileType = Data.Type == PostType.Video ? PostFileType.VideoSource : PostFileType.PreviewFile;
        
        // Resolving the URL, building the file name and starting the browser download share one
        // try block. Any failure becomes an error toast and the menu stays open, because Close is
        // reached only after the download call returns.
        try
        {
            var url = FileResolver.GetUrl(Data, fileType);
            var fileName = Data.GetFileName(fileType);
            
            await JsRuntime.TriggerFileDownload(fileName, url);
            Close();
        }
        catch (Exception e)
        {
            ToastService.ShowError(e);
        }
    }

    private void Report()
    {
        // This menu is closed first. The report dialog is then opened with only the post Id as its
        // data, shown small over an overlay.
        Close();
        
        DialogService.Open<PostReportDialog, int>(Data.Id, new ModalContainerOptions
        {
            Background = DialogBackground.Overlay,
            Size = ModalContainerOptionsSize.Small
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers stay fixed for each position, so the renderer can diff the two buttons
        // between renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-modal-content");

        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "b-modal-row b-hover");
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Download));
        builder.AddMarkupContent(5, "<span class=\"icon material-icons\">file_download</span>\n        ");
        builder.AddMarkupContent(6, "<span class=\"text\">Download</span>");
        builder.CloseElement();

        builder.AddMarkupContent(7, "\n    <div class=\"divider\"></div>\n    ");

        builder.OpenElement(8, "button");
        builder.AddAttribute(9, "class", "b-modal-row b-hover");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Report));
        builder.AddMarkupContent(11, "<span class=\"icon text-danger material-icons\" translate=\"no\">report</span>\n        ");
        builder.AddMarkupContent(12, "<span class=\"text text-danger\">Report</span>");
        builder.CloseElement();

        builder.CloseElement();
    }
}
