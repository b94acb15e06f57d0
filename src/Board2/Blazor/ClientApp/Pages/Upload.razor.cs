/*
 * Upload page for signed-in users. It renders a file picker, the rules, an editable TagCollection
 * and ExternalLinkGroup, and an upload button. HandleFileSelection stores the chosen file.
 * OnUpload checks that both child components were captured, that a file was chosen and that it is
 * within 300 MB. It then streams the file to the API with the tag values and source links, and
 * navigates to the URL built from the response. CurrentUser is read once on initialization, and
 * without a user only the sign-in prompt renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Board2.Blazor.ClientApp.Shared.Components.Tags;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Tags;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Board2.API;
using Board2.Blazor.ClientApp.Helpers;
using Board2.API.Dto;
using Board2.Blazor.ClientApp.Shared.Components;

namespace Board2.Blazor.ClientApp.Pages;

[Route("/upload")]
public class Upload : ComponentBase
{
    private const string CssScope = "b-gu7ntu90lo";

    [Inject] 
    public required IUserStateService UserStateService { get; set; }

    [Inject]
    public required IToastService ToastService { get; set; }
    
    [Inject]
    public required IApiClient Api { get; set; }

    [Inject]
    public required NavigationManager NavigationManager { get; set; }
    

    private string? ImageUrl { get; set; }
    private IBrowserFile? File { get; set; }

    /// <summary>
    /// AddComponentReferenceCapture sets these once the children render. They stay null while the
    /// sign-in prompt is shown, and OnUpload checks for that.
    /// </summary>
    private ExternalLinkGroup LinkGroup { get; set; }
    private TagCollection TagCollection { get; set; }

    public User? CurrentUser { get; set; }
    public bool IsLoading { get; set; }

    protected override void OnInitialized()
    {
        // Read once, so a later sign-in or sign-out does not change which branch BuildRenderTree
        // renders for this instance.
        CurrentUser = UserStateService.GetUser();
        
        base.OnInitialized();
    }
   
    /// <summary>
    /// Declared async void because the button's EventCallback is built from an Action. The
    /// framework re-renders when the synchronous part returns, at the first await with IsLoading
    /// set. The final state therefore needs the explicit StateHasChanged at the end.
    /// </summary>
    private async void OnUpload()
    {
        // Drops clicks while an upload is running, since the handler returns to the framework
        // before the upload finishes.
        if (IsLoading) return;
        
        IsLoading = true;
        
        try
        {
            if (LinkGroup == null || TagCollection == null)
            {
                ToastService.ShowError("Something went wrong. Contact the site developer");
                return;
            }

            if (File == null)
            {
                ToastService.ShowError("You have to browse file first");
                return;
            }
            
            // 300 × 1024 × 1024 bytes, the 300 MB named in the error message below.
            var maxAllowedSize = 314572800;

            if (File.Size > maxAllowedSize)
            {
                ToastService.ShowError("Maximum file size is 300mb");
                return;
            }

            var selectedTags = TagCollection.Tags;
            var links = LinkGroup.Links;
            
            // OpenReadStream gets the same cap because its default limit is far smaller, and it
            // throws when a file exceeds the limit it is given.
            await using var file = File.OpenReadStream(maxAllowedSize);

            var moderation = await Api.PostUpload.Upload(new CreatePostWithFileRequest
            {
                Tags = selectedTags.Select(e => e.Value).ToArray(),
                Sources = links,
                Stream = file,
                FileName = File.Name
            });
            
            ToastService.ShowInfo("Post was created");
            
        
            // Reached only after the API call succeeds. Any failure goes to the catch and shows as
            // a toast instead.
            NavigationManager.NavigateTo(UrlHelper.GetUrl(moderation));

        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex);
        }
        finally
        {
            IsLoading = false;
        }

        // Early returns inside the try skip this line. They happen before any await, so the render
        // the event triggers after the handler returns already shows IsLoading reset.
        StateHasChanged();
    }

    private void HandleFileSelection(InputFileChangeEventArgs e)
    {
        // Keeps only the latest selection, so a new choice replaces the previous file.
        File = e.File;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SeoBase>(0);
        builder.AddAttribute(1, "Canonical", "/upload");
        builder.AddAttribute(2, "Title", "Upload");
        builder.CloseComponent();

        // Without a user, neither the form nor its component references render, which leaves
        // LinkGroup and TagCollection null.
        if (CurrentUser == null)
        {
            builder.OpenComponent<AuthNeeded>(3);
            builder.AddAttribute(4, "Text", "To upload posts you need to sign up or sign in.");
            builder.CloseComponent();
            return;
        }

        builder.AddMarkupContent(5, "<h1 class=\"page-header b-bg2\" b-gu7ntu90lo>Upload</h1>\n    ");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "center-container app-page-content");
        builder.AddAttribute(8, CssScope);

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "b-card container-600 p-12");
        builder.AddAttribute(11, CssScope);

        builder.AddMarkupContent(12, "<div class=\"label b-text-primary mb-12\" b-gu7ntu90lo>File</div>\n            ");
        builder.OpenComponent<InputFile>(13);
        builder.AddAttribute(14, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, HandleFileSelection));
        builder.AddAttribute(15, "class", "b-input-upload");
        builder.CloseComponent();

        builder.AddMarkupContent(16, "\n            <div class=\"divider mb-12 mt-12\" b-gu7ntu90lo></div>\n\n            ");
        builder.AddMarkupContent(17, "<span class=\"label b-text-primary\" b-gu7ntu90lo>Rules</span>\n            ");
        builder.AddMarkupContent(18, "<ul class=\"ul-rules b-text-primary\" b-gu7ntu90lo><li b-gu7ntu90lo>Our site is mainly anime/cartoon related. <b b-gu7ntu90lo>Do not upload real porn.</b></li>\n                <li b-gu7ntu90lo>Tag your images that you are going to upload with <b b-gu7ntu90lo>at least 5 tags!</b> Tag correctly or you will be banned.</li>\n                <li b-gu7ntu90lo>Any post may not be listed right away and may need approval.</li>\n                <li b-gu7ntu90lo>Do not upload copyrighted content. For example patreon and fanbox content are copyrighted works. This is already outlined in our ToS but this is a reminder that uploading copyright works will lead to a suspention on your account.</li>\n                <li b-gu7ntu90lo>Do not upload screamers/jump scare, or any video with incredibly loud audio.</li></ul>\n\n            <div class=\"divider mb-12 mt-12\" b-gu7ntu90lo></div>\n\n            ");

        builder.AddMarkupContent(19, "<div class=\"label b-text-primary mb-12\" b-gu7ntu90lo>Tags</div>\n            ");
        builder.OpenComponent<TagCollection>(20);
        builder.AddAttribute(21, "IsEdit", true);
        // Captures the rendered TagCollection so that OnUpload can read its Tags directly.
        builder.AddComponentReferenceCapture(22, value => TagCollection = (TagCollection)value);
        builder.CloseComponent();

        builder.AddMarkupContent(23, "\n\n            <div class=\"divider mb-12 mt-4\" b-gu7ntu90lo></div>\n\n            ");
        builder.AddMarkupContent(24, "<div class=\"label b-text-primary mb-12\" b-gu7ntu90lo>Sources</div>\n            ");
        builder.OpenComponent<ExternalLinkGroup>(25);
        builder.AddAttribute(26, "IsEditMode", true);
        builder.AddComponentReferenceCapture(27, value => LinkGroup = (ExternalLinkGroup)value);
        builder.CloseComponent();

        builder.AddMarkupContent(28, "\n            <div class=\"divider mb-12 mt-12\" b-gu7ntu90lo></div>\n\n            ");

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "center-container");
        builder.AddAttribute(31, CssScope);
        builder.OpenComponent<AppButton>(32);
        builder.AddAttribute(33, "Text", "UPLOAD");
        // IsLoading is passed to the button so that it reflects a running upload on each render.
        builder.AddAttribute(34, "Click", EventCallback.Factory.Create(this, OnUpload));
        builder.AddAttribute(35, "IsLoading", IsLoading);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
