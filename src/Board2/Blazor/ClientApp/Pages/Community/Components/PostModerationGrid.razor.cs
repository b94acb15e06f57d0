/*
 * Shows post moderation entries as a filterable grid that loads its items through a provider. The
 * status filter is read from the "pmSort" query value on init and handed to a
 * PostModerationLoadableItemsProvider, which LoadableItems renders as a grid of linked cards.
 * Clicking a filter button writes the new value into the URL query, updates the provider's status
 * and resets the provider so the items reload. Users with the Admin role also get a button that
 * approves all artist works through the moderation service.
 */
using Auth.Common.Interfaces;
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Helpers;
using Board2.Blazor.ClientApp.Services.ItemProviders.Other;
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Shared.Common.Auth.Interfaces;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Moderation;
using Core.Models.Auth;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrorix.Blazor.UI.Controls.Components;
using Renrorix.Blazor.UI.Controls.Enums;
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Board2.Blazor.ClientApp.Pages.Community.Components;

public class PostModerationGrid : ComponentBase
{
	private const string PostModerationSortByKey = "pmSort";
	private const string ScopeAttribute = "b-8vt82eerff";

	[Inject]
	public required IPostModerationService PostModerationService { get; set; }

	[Inject]
	public required NavigationManager NavigationManager { get; set; }

	[Inject]
	public required IUserStateService UserStateService { get; set; }

	[Inject]
	public required IToastService ToastService { get; set; }

	public PostModerationLoadableItemsProvider? Provider { get; set; }
	public PostModerationStatus PostModerationSortBy { get; set; }
	/// <summary>
	/// Buttons render in this array's order, so a status left out of it gets no button, even if it
	/// can still be selected through the query string.
	/// </summary>
	public PostModerationStatus[] AvailableSorts = new[] { PostModerationStatus.All, PostModerationStatus.Approved, PostModerationStatus.Rejected };

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Provider is null only until OnInitialized creates it. Until then nothing renders.
		if (Provider is null)
		{
			return;
		}

		RenderFragment sorts = sortsBuilder =>
		{
			sortsBuilder.OpenElement(2, "div");
			sortsBuilder.AddAttribute(3, "class", "flex ml-4 mb-8");
			sortsBuilder.AddAttribute(4, ScopeAttribute);

			// Each iteration of foreach gets a fresh sortType, so every button's click passes its
			// own status.
			foreach (var sortType in AvailableSorts)
			{
				sortsBuilder.OpenComponent<AppButton>(5);
				sortsBuilder.AddAttribute(6, "Style", sortType == PostModerationSortBy ? AppButtonStyle.Primary : AppButtonStyle.Secondary);
				sortsBuilder.AddAttribute(7, "InnerClass", "app-page-nav-button mr-8");
				sortsBuilder.AddAttribute(8, "Text", sortType.ToString());
				sortsBuilder.AddAttribute(9, "Click", EventCallback.Factory.Create(this, () => ChangeSort(sortType)));
				sortsBuilder.CloseComponent();
			}

			sortsBuilder.CloseElement();
		};

		builder.OpenComponent<ScrollbarContainer>(0);
		builder.AddAttribute(1, "ChildContent", sorts);
		builder.CloseComponent();

		// User is read through the base interface. A null user or any role other than Admin gets
		// no approve button.
		var user = ((IUserStateServiceBase<User>)UserStateService).User;

		if (user is not null && user.Role == UserRole.Admin)
		{
			builder.OpenElement(10, "div");
			builder.AddAttribute(11, "class", "flex ml-4 mb-8");
			builder.AddAttribute(12, ScopeAttribute);
			builder.OpenComponent<AppButton>(13);
			builder.AddAttribute(14, "Style", AppButtonStyle.Secondary);
			builder.AddAttribute(15, "InnerClass", "app-page-nav-button mr-8");
			builder.AddAttribute(16, "Text", "Approve all artists");
			builder.AddAttribute(17, "Click", EventCallback.Factory.Create(this, ApproveAllArtistWorks));
			builder.CloseComponent();
			builder.CloseElement();
		}

		RenderFragment items = itemsBuilder =>
		{
			itemsBuilder.OpenElement(21, "div");
			itemsBuilder.AddAttribute(22, "class", "grid");
			itemsBuilder.AddAttribute(23, ScopeAttribute);

			foreach (var item in Provider.Items)
			{
				// Approved entries link to their public post page. All other statuses link to the
				// URL that UrlHelper builds from the entry.
				var href = item.Status == PostModerationStatus.Approved ? $"/post/{item.PostId}" : UrlHelper.GetUrl(item);

				itemsBuilder.OpenElement(24, "a");
				itemsBuilder.AddAttribute(25, "href", href);
				itemsBuilder.AddAttribute(26, "class", "b-link p-4");
				itemsBuilder.AddAttribute(27, ScopeAttribute);
				itemsBuilder.OpenComponent<PostModerationItem>(28);
				itemsBuilder.AddAttribute(29, "Item", item);
				itemsBuilder.CloseComponent();
				itemsBuilder.CloseElement();
			}

			itemsBuilder.CloseElement();
		};

		builder.OpenComponent<LoadableItems<PostModeration>>(18);
		builder.AddAttribute(19, "Provider", Provider);
		builder.AddAttribute(20, "ChildContent", items);
		builder.CloseComponent();
	}

	protected override void OnInitialized()
	{
		// For example, ?pmSort=2 parses to 2 and is cast to the enum. It is kept only if
		// Enum.IsDefined accepts it, so an undefined number leaves the default filter in place.
		if (NavigationManager.TryGetQueryString(PostModerationSortByKey, out int postModStatus))
		{
			var status = (PostModerationStatus)postModStatus;

			if (Enum.IsDefined(status))
			{
				PostModerationSortBy = status;
			}
		}

		// The provider is created after the filter is resolved, so its first load already uses the
		// status taken from the query.
		Provider = new PostModerationLoadableItemsProvider(PostModerationService);
		Provider.Status = PostModerationSortBy;

		base.OnInitialized();
	}

	private async void ChangeSort(PostModerationStatus newSort)
	{
		// Clicking the filter that is already active does nothing: no navigation and no reload.
		if (newSort == PostModerationSortBy) {
			return;
		}

		PostModerationSortBy = newSort;

		// Keeping the filter in the query means a later page load restores it through
		// OnInitialized.
		NavigationManager.NavigateTo(NavigationManager.GetUriWithQueryParameter(PostModerationSortByKey, (int)newSort));

		if (Provider is not null)
		{
			Provider.Status = PostModerationSortBy;

			// Reset and StateHasChanged run through InvokeAsync on the component's dispatcher, so
			// the grid rerenders once the provider has reloaded for the new status.
			await InvokeAsync(async () => {
				await Provider.Reset();
				StateHasChanged();
			});
		}
	}

	private async void ApproveAllArtistWorks()
	{
		try
		{
			// Success shows "Done", and any exception is shown as an error toast. The grid is not
			// reloaded in either case.
			await PostModerationService.ApproveAllArtistWorks();
			ToastService.ShowInfo("Done");

		}
		catch (Exception ex)
		{
			ToastService.ShowError(ex);
		}
	}
}
