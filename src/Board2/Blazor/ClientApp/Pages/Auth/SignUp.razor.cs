/*
 * Backs the registration page in the same shape as sign-in. Annotated fields, with both passwords
 * limited to 8 to 32 characters, are checked by the form. OnSignUp rejects mismatched passwords
 * locally. Otherwise it registers through the user service, saves the returned user and navigates
 * to the root page. An error from the API or from the mismatch check stays in Error until a field
 * changes.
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

    public class SignUpFormContext {
        [Required(ErrorMessage = "Required")]
        [RegularExpression(@"^[\w-\.+]+@([\w-]+\.)+[\w-]{2,}$", ErrorMessage = "Invalid email")]
        public string Email { get; set; } = null!;
        [Required(ErrorMessage = "Required")]
        [MinLength(8, ErrorMessage = "Minimum 8 characters")]
        [MaxLength(32, ErrorMessage = "Maximum 32 characters")]
        public string Password { get; set; } = null!;
        [Required(ErrorMessage = "Required")]
        [MinLength(8, ErrorMessage = "Minimum 8 characters")]
        [MaxLength(32, ErrorMessage = "Maximum 32 characters")]
        public string RepeatPassword { get; set; } = null!;
    }

    [Route("/auth/sign-up")]
    public partial class SignUp: ComponentBase, IDisposable
    {
        [Inject]
        public IUserService<User> UserService { get; set; } = null!;
        [Inject]
        public IUserStateService UserStateService { get; set; } = null!;
        [Inject]
        public NavigationManager NavigationManager { get; set; } = null!;

        /// <summary>
        /// The field initializer runs before the constructor, so the EditContext created there
        /// wraps this instance.
        /// </summary>
        public SignUpFormContext Model = new();
        private readonly EditContext _editContext;

        public SignUp(){
            _editContext = new EditContext(Model);
            _editContext.OnFieldChanged += OnFieldChanged;
        }

        private ErrorDetails Error { get; set; } = null!;
        protected bool IsLoading { get; set; }

        public async Task OnSignUp() {
            IsLoading = true;
            try {
                // The passwords are compared here rather than by an annotation. A mismatch sets
                // Error without any service call, and the return still runs finally, so IsLoading
                // goes back to false.
                if(Model.Password != Model.RepeatPassword) {
                    Error = new ErrorDetails { Message = "Password not match" };
                    return;
                }
                var user = await UserService.SignUp(new AuthRequest {
                    Email = Model.Email,
                    Password = Model.Password
                });

                await UserStateService.SaveUser(user);

                NavigationManager.NavigateTo("/", false, false);
            }
            catch(ApiException e) {
                Error = e.Error;
            }
            finally{
                IsLoading = false;
            }
        }

        private void OnFieldChanged(object? sender, FieldChangedEventArgs e){
            Error = null!;
        }
        
        /// <summary>
        /// Detaches the handler attached in the constructor.
        /// </summary>
        public void Dispose(){
            _editContext.OnFieldChanged -= OnFieldChanged;
        }
    }
}
