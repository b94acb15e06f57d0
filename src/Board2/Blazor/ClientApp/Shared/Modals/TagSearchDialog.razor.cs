using Board2.Shared.Dto.Tags;
using Board2.Shared.Interfaces;
using Renrorix.Blazor.UI.Controls.Interfaces;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace Board2.Blazor.ClientApp.Shared.Modals;

public class TagSearchDialogData
{
	/// <summary>
	/// Whether the tag search may create a custom tag; init-only and required, so it is set once
	/// when the data is built.
	/// </summary>
	public required bool CanCreateCustomTag { get; init; }
}
