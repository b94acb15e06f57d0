/*
 * Holds the link dialog's bound form model and passes its URL to Result on submit.
 */
using System.ComponentModel.DataAnnotations;
using Renrorix.Blazor.UI.Controls.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Board2.Blazor.ClientApp.Shared.Modals
{
    public partial class AddLinkDialog
    {
        private void OnSubmit()
        {
            // Blank or whitespace input returns early, so Result is not called.
            if (string.IsNullOrWhiteSpace(Model.Url))
            {
                return;
            }

            Result(Model.Url);
        }

        private AddLinkModel Model { get; set; } = new AddLinkModel();

        private class AddLinkModel
        {
            /// <summary>
            /// The pattern allows an optional http or https scheme and needs a dot in the host, so
            /// example.com passes and localhost fails.
            /// </summary>
            [Required]
            [RegularExpression(
                @"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$",
                ErrorMessage = "Invalid url")]
            public string Url { get; set; }
        }
    }
}
