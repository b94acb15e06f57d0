/*
 * Shows a user's liked posts in a PostGridWithSearch with layout switching enabled. The grid uses
 * a LikedPostProvider that is built from the scope factory and UserId once at initialization.
 */
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserPageLikedPosts : ComponentBase
{
    [Parameter, EditorRequired] public int UserId { get; set; }
    [Inject] public IServiceScopeFactory ServiceScopeFactory { get; set; } = null!;
    public PostProviderBase PostProvider { get; set; } = null!;

    protected override void OnInitialized()
    {
        // The provider is created once. A UserId that changes afterwards is not picked up, because
        // nothing rebuilds the provider.
        PostProvider = new LikedPostProvider(ServiceScopeFactory, UserId);
        base.OnInitialized();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (PostProvider != null)
        {
            builder.OpenComponent<PostGridWithSearch>(0);
            // This grid Id differs from "bookmarked_posts" and "uploaded_posts".
            builder.AddAttribute(1, "Id", "liked_posts");
            builder.AddAttribute(2, "EnableLayoutSwitch", true);
            builder.AddAttribute(3, "PostProvider", PostProvider);
            builder.CloseComponent();
        }
    }
}
