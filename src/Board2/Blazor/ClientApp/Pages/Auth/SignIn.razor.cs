/*
 * Backs the sign-in page. The form model is checked by its data annotations. OnLogin sends the
 * email and password to the user service, stores the returned user through the state service and
 * navigates to the root page. An API error is kept in Error until the user edits any field.
 */
using System.ComponentModel.DataAnnotations;
using Auth.Common.Dto;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Core;
using Core.Exceptions;
using Board2.Shared.Common.Auth.Interfaces;
using Auth.Common.Interfaces;
using Board2.Shared.Models;

namespace Board2.Blazor.ClientApp.Pages.Auth {

    public class SignInFormContext {
        [Required(ErrorMessage = "Required")]
        [RegularExpression(@"^[\w-\.+]+@([\w-]+\.)+[\w-]{2,}$", ErrorMessage = "Invalid email")]
        public string Email { get; set; } = null!;
        [Required(ErrorMessage = "Required")]
        [MinLength(8, ErrorMessage = "Minimum 8 characters")]
        public string Password { get; set; } = null!;
    }

    [Route("/auth/sign-in")]
    public partial class SignIn: ComponentBase, IDisposable
    {
        [Inject]
        public required IUserService<User> UserService { get; set; }
        [Inject]
        public required IUserStateService UserStateService { get; set; }
        [Inject]
        public required NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so the EditContext built there wraps
        /// this same instance.
        /// </summary>
        public SignInFormContext Model = new();
        private readonly EditContext _editContext;

        public SignIn(){
            _editContext = new EditContext(Model);
            _editContext.OnFieldChanged += OnFieldChanged;
        }

        private ErrorDetails Error { get; set; } = null!;
        protected bool IsLoading { get; set; }

        private void OnFieldChanged(object? sender, FieldChangedEventArgs e){
            // Editing any field discards the error from the previous attempt.
            Error = null!;
        }

        public async Task OnLogin() {
            IsLoading = true;
            try {
                var user = await UserService.SignIn(new AuthRequest {
                    Email = Model.Email,
                    Password = Model.Password
                });

                await UserStateService.SaveUser(user);

                // With forceLoad and replace both false, this is client-side navigation that adds
                // a history entry.
                NavigationManager.NavigateTo("/", false, false);
            }
            catch(ApiException e) {
                Error = e.Error;
            }
            finally{
                IsLoading = false;
            }
        }
        
        public void Dispose(){
            _editContext.OnFieldChanged -= OnFieldChanged;
        }
    }
}
