/*
 * Backs the password-restore request page. The form model checks that an email is present and well
 * formed, and OnSubmit trims it before asking the account API to send a restore request. IsLoading
 * is set only for the duration of the API call. IsSuccess is set only once that call returns. If
 * the API throws an ApiException, its error details are stored in Error for the page to show.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Blazor.ClientApp.Shared.Components;
using Core;
using Core.Exceptions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Board2.Shared.Common.Auth;
using Board2.Shared.Common.Auth.Requests.Users;
using Board2.API;

namespace Board2.Blazor.ClientApp.Pages.Auth
{
	public class RestorePasswordPageModel
	{
		/// <summary>
		/// Required rejects a missing email. The pattern expects one @ with at least one
		/// dot-separated domain label before a final part of two or more characters.
		/// </summary>
		[Required(ErrorMessage = "Required")]
		[RegularExpression(@"^[\w-\.+]+@([\w-]+\.)+[\w-]{2,}$",
			 ErrorMessage = "Invalid email"
		 )]
		public string? Email { get; set; }
	}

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
            // A null or whitespace-only email returns here, without touching IsLoading or calling
            // the API.
            if(string.IsNullOrWhiteSpace(Model.Email))
                return;
            var email = Model.Email.Trim();
            IsLoading = true;
            
            try {
                await Api.Account.RequestRestorePassword(email);
                IsSuccess = true;
                return;
            }
            catch(ApiException e) {
                Error = e.Error;
                return;
            }
            finally {
                // This runs after success and after an ApiException alike, so the loading state
                // always clears. Exceptions of other types still propagate once this has reset it.
                IsLoading = false;
            }
        }
    }
}
