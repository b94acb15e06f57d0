/*
 * Backs the account modal by reading the current user once when the component initializes. Each
 * handler then signs out or navigates and calls Close afterwards, so the modal dismisses itself
 * once its action has run. Signing out awaits the user state service before closing.
 */
using Board2.Blazor.ClientApp.Helpers;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace Board2.Blazor.ClientApp.Shared.Modals
{
    public partial class AccountModal
    {
        [Inject] public required IUserStateService UserStateService { get; set; }
        [Inject] public required NavigationManager NavigationManager { get; set; }

        public User? User { get; set; }

        protected override void OnInitialized()
        {
            // User is read only here, so later changes in the user state service are not shown
            // until the component is created again.
            User = UserStateService.GetUser();
            
            base.OnInitialized();
        }

        public async Task SignOut()
        {
            await UserStateService.SignOut();
            Close();
        }
        
        public void OnUserPage()
        {
            // Without a user there is no profile URL, so the handler just closes.
            if (User != null)
            {
                NavigationManager.NavigateTo(UrlHelper.GetUrl(User));
            }

            Close();
        }

        public void OnAccount()
        {
            NavigationManager.NavigateTo("/account");
            Close();
        }
    }
}
