using Microsoft.AspNetCore.Components;
using Core.Exceptions;
using Board2.API;
using Core;
using Mcp.Blazor.UI.Controls.Interfaces;

namespace Board2.Blazor.ClientApp.Pages.Auth {
    [Route("/auth/restore-password")]
    public partial class RestorePasswordPage: ComponentBase {
        public RestorePasswordPageModel Model { get; } = new RestorePasswordPageModel();
        private ErrorDetails Error { get; set; } = null!;
        public bool IsLoading { get; set; }
        [Inject]
        public IApiClient Api { get; set; } = null!;
        [Inject]
        public IToastService ToastService { get; set; } = null!;
        
        public bool IsSuccess { get; set; }
        public async Task OnSubmit() {
            // The form can submit with an empty field, so a blank or whitespace-only e-mail is
            // dropped here with no request and no error shown.
            if(string.IsNullOrWhiteSpace(Model.Email))
                return;
            // Trimmed so leading or trailing spaces from the input are not sent to the server.
            var email = Model.Email.Trim();
            IsLoading = true;
            
            try {
                await Api.Account.RequestRestorePassword(email);
                IsSuccess = true;
                return;
            }
            catch(ApiException e) {
                // Only ApiException is caught and shown on the form; any other exception escapes
                // after finally clears IsLoading.
                Error = e.Error;
                return;
            }
            finally {
                IsLoading = false;
            }
        }
    }
}
