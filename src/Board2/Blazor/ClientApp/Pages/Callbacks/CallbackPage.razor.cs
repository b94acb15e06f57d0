/*
 * Resolves a callback link by the GUID in its route. OnInitializedAsync parses the segment and
 * fetches the callback through a per-id cache. If parsing or lookup fails, the user is sent home.
 * Rendering always emits a non-indexed SEO header, and for restore-password callbacks it hands the
 * callback to RestorePasswordCallback, which shows the new-password form. Email-verification
 * callbacks are applied in OnAfterRenderAsync, where _applied limits the apply call, toast and
 * redirect to one run per component instance.
 */
using Board2.Blazor.ClientApp.Extensions;
using Board2.Blazor.ClientApp.Pages.Callbacks.Components;
using Board2.Blazor.ClientApp.Services;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Renrorix.Blazor.UI.Controls.Interfaces;

namespace Board2.Blazor.ClientApp.Pages.Callbacks;

[Route("/callback/{GuidStr}")]
public class CallbackPage : ComponentBase
{
	[Parameter]
	public string GuidStr { get; set; }

	[Inject]
	public NavigationManager NavigationManager { get; set; }

	[Inject]
	public IWebCallbackService WebCallbackService { get; set; }

	[Inject]
	public IToastService ToastService { get; set; }

	[Inject]
	public CacheState CacheState { get; set; }

	public WebCallback? Callback { get; set; }
	/// <summary>
	/// This flag is set before the awaited Apply call, so any render that completes during that
	/// call skips the block instead of applying again.
	/// </summary>
	private bool _applied;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<SeoBase>(0);
		builder.AddAttribute(1, "Canonical", "/callback/");
		builder.AddAttribute(2, "Title", "Callback");
		builder.AddAttribute(3, "NoIndex", true);
		builder.CloseComponent();

		// Only RestorePassword gets a body component. Every other type renders just the SEO header
		// while the after-render logic acts on it.
		if (Callback is not null && Callback.Type == WebCallbackType.RestorePassword)
		{
			builder.OpenComponent<RestorePasswordCallback>(4);
			builder.AddAttribute(5, "WebCallback", Callback);
			builder.CloseComponent();
		}
	}

	protected override void OnInitialized()
	{
		Console.WriteLine(GuidStr);

		base.OnInitialized();
	}

	protected override async Task OnInitializedAsync()
	{
		// A malformed segment such as "abc" fails TryParse and redirects home without calling the
		// service.
		if (!Guid.TryParse(GuidStr, out var guid)) {
			NavigationManager.NavigateTo("/");
			return;
		}

		// Result is cached per id.
		Callback = await CacheState.Get($"/callback/{guid}", async () => {
			return await WebCallbackService.Get(guid);
		});

		// A null result redirects home and leaves Callback null, so only the SEO header renders
		// and the after-render block is skipped.
		if (Callback is null) {
			NavigationManager.NavigateTo("/");
			return;
		}

		await base.OnInitializedAsync();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// Applies email verification once, on the first render after the callback has loaded.
		if (!_applied && Callback is not null)
		{
			_applied = true;
			// Types with no case here, RestorePassword included, do nothing, but _applied is
			// already true, so this block never runs again for them.
			switch (Callback.Type) {
				case WebCallbackType.VerifyEmail:
					await WebCallbackService.Apply(Callback.Guid, null);
					ToastService.ShowInfo("Your email is verified");
					NavigationManager.NavigateToLogin();
					break;
				case WebCallbackType.VerifyEmailChange:
					await WebCallbackService.Apply(Callback.Guid, null);
					ToastService.ShowInfo("Your email is verified");
					NavigationManager.NavigateToHome();
					break;
			}


		}

		await base.OnAfterRenderAsync(firstRender);
	}
}
