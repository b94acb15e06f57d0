/*
 * Shows a user's bookmarked posts in a PostGridWithSearch. A BookmarksPostProvider is built from
 * the injected scope factory and UserId during initialization, and the grid receives it on every
 * render.
 */
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserPageBookmarkedPosts : ComponentBase
{
    [Parameter, EditorRequired] public int UserId { get; set; }
    [Inject] public IServiceScopeFactory ServiceScopeFactory { get; set; } = null!;
    public PostProviderBase PostProvider { get; set; } = null!;

    protected override void OnInitialized()
    {
        // The provider is built only here. A later change to UserId alone does not replace it,
        // because OnParametersSet is not overridden.
        PostProvider = new BookmarksPostProvider(ServiceScopeFactory, UserId);
        base.OnInitialized();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (PostProvider != null)
        {
            builder.OpenComponent<PostGridWithSearch>(0);
            // This Id is distinct from the ones used by the liked ("liked_posts") and uploaded
            // ("uploaded_posts") grids.
            builder.AddAttribute(1, "Id", "bookmarked_posts");
            builder.AddAttribute(2, "EnableLayoutSwitch", true);
            builder.AddAttribute(3, "PostProvider", PostProvider);
            builder.CloseComponent();
        }
    }
}
