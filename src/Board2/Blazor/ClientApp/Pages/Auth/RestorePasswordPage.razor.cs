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

namespace Board2.Blazor.ClientApp.Pages.Auth
{
	public class RestorePasswordPageModel
	{
		[Required(ErrorMessage = "Required")]
		[RegularExpression(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$",
			 ErrorMessage = "Invalid email"
		 )]
		public string? Email { get; set; }
	}
}
