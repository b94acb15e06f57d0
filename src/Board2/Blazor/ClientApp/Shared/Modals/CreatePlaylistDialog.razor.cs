/*
 * Shows a form that creates a playlist for the signed-in user and sends the id in Data as the
 * request's PostId. The EditForm binds Title, Description and IsPrivate straight onto Model and
 * checks it by data annotations, so only a valid submit reaches OnSubmit. OnSubmit sends the
 * request, shows a toast linking to the new playlist and closes the dialog. When the API call
 * fails, the dialog stays open and the API error goes into Error, which FormError renders. After
 * the first render a JS helper is asked to focus the element named playlist-title.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Auth.Common.Interfaces;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Dto.Playlists;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Renrorix.Blazor.UI.Controls.Models.Toast;
using Renrorix.Blazor.UI.Controls.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Board2.Blazor.ClientApp.Shared.Modals
{
    public class CreatePlaylistDialog : DialogWithData<int>
    {
        /// <summary>
        /// Created once per dialog. The inputs write into it directly, so typed values survive
        /// re-renders and a failed submit.
        /// </summary>
        public CreatePlaylistRequest Model { get; } = new();

        [Inject] public required IPlaylistService PlaylistService { get; set; }
        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required IToastService ToastService { get; set; }
        [Inject] public required IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Runs its JS call only after the first render, when the form is in the page. A failing
        /// call is written to the console and otherwise ignored.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                try
                {
                    await JsRuntime.InvokeVoidAsync("focusElement", "playlist-title");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        private async Task OnSubmit()
        {
            // IsLoading disables the inputs, and ignores another submit, for as long as the
            // request runs.
            if (IsLoading) return;
            IsLoading = true;
            try
            {
                var user = UserStateService.GetUser();
                if (user == null) return;

                // PostId is taken from Data just before the request is sent.
                Model.PostId = Data;

                var playlist = await PlaylistService.Create(Model, user.Id);

                ToastService.Show(new ToastData(ToastData.DefaultTime)
                {
                    Icon = "done",
                    Text = "Playlist was created",
                    LinkText = "VIEW",
                    LinkUrl = $"/playlist/{playlist.Id}"
                });

                Close();
            }
            catch (Core.Exceptions.ApiException e)
            {
                Error = e.Error;
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // OnValidSubmit fires only when data annotation validation passes, so OnSubmit never
            // receives a model that failed it.
            builder.OpenComponent<EditForm>(0);
            builder.AddAttribute(1, "Model", Model);
            builder.AddAttribute(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnSubmit));
            // The child content ignores the EditContext it is given and renders RenderFormContent,
            // which reads Model directly.
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sequence numbers here are fixed literals the renderer matches between renders; keep each
        /// one unique and unchanged when adding markup.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(4);
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\n    ");
            builder.AddMarkupContent(6, "<div class=\"b-dialog-header\">Create playlist</div>\n\n    ");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "b-dialog-content");

            builder.OpenComponent<AppInput>(9);
            builder.AddAttribute(10, "Label", "Title");
            builder.AddAttribute(11, "Disabled", IsLoading);
            // ValidationFor and ValueExpression both point at Model.Title, so validation messages
            // attach to this field, while ValueChanged writes the typed text back into Model.
            builder.AddAttribute(12, "ValidationFor", (Expression<Func<string>>)(() => Model.Title));
            builder.AddAttribute(13, "Value", Model.Title);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Title = value));
            builder.AddAttribute(15, "ValueExpression", (Expression<Func<string>>)(() => Model.Title));
            builder.CloseComponent();
            builder.AddMarkupContent(16, "\n\n        ");

            builder.OpenComponent<AppInput>(17);
            builder.AddAttribute(18, "Label", "Description");
            builder.AddAttribute(19, "Disabled", IsLoading);
            builder.AddAttribute(20, "ValidationFor", (Expression<Func<string>>)(() => Model.Description));
            builder.AddAttribute(21, "Value", Model.Description);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.Description = value));
            builder.AddAttribute(23, "ValueExpression", (Expression<Func<string>>)(() => Model.Description));
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\n\n        ");

            // IsPrivate is bound through Value and ValueChanged only, with no expression for
            // validation.
            builder.OpenComponent<AppCheckbox>(25);
            builder.AddAttribute(26, "Disabled", IsLoading);
            builder.AddAttribute(27, "Title", "Is private");
            builder.AddAttribute(28, "Value", Model.IsPrivate);
            builder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Model.IsPrivate = value));
            builder.CloseComponent();
            builder.AddMarkupContent(30, "\n\n        ");

            // Shows the Error set by OnSubmit after a failed API call.
            builder.OpenComponent<FormError>(31);
            builder.AddAttribute(32, "Error", Error);
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(33, "\n    <div class=\"divider\"></div>\n    ");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "b-dialog-actions");

            // The done button has no Click handler; with IsSubmit set it submits the form, which
            // runs validation before OnSubmit.
            builder.OpenComponent<AppIconButton>(36);
            builder.AddAttribute(37, "CssClass", "b-card_row-arrow ml-8");
            builder.AddAttribute(38, "Icon", "done");
            builder.AddAttribute(39, "IsSubmit", true);
            builder.CloseComponent();
            builder.AddMarkupContent(40, "\n        ");

            builder.OpenComponent<AppIconButton>(41);
            builder.AddAttribute(42, "CssClass", "b-card_row-arrow");
            builder.AddAttribute(43, "Icon", "close");
            builder.AddAttribute(44, "Click", EventCallback.Factory.Create(this, Close));
            builder.CloseComponent();

            builder.CloseElement();
        }
    }
}
