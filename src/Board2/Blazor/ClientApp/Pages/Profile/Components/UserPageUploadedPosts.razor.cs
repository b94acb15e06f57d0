/*
 * Shows the posts a user uploaded in a PostGridWithSearch. A HomePostProvider is created with its
 * UploaderId set to UserId during initialization, and the grid receives it on each render along
 * with layout switching.
 */
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Blazor.ClientApp.Shared.Components.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Pages.Profile.Components;

public class UserPageUploadedPosts : ComponentBase
{
    [Parameter, EditorRequired] public int UserId { get; set; }
    public PostProviderBase PostProvider { get; set; } = null!;
    [Inject] public required IServiceScopeFactory ServiceScopeFactory { get; set; }
    
    protected override void OnInitialized()
    {
        // UploaderId is set through an object initializer, so it is already assigned before the
        // grid ever sees the provider.
        PostProvider = new HomePostProvider(ServiceScopeFactory)
        {
            UploaderId = UserId
        };
        base.OnInitialized();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (PostProvider != null)
        {
            builder.OpenComponent<PostGridWithSearch>(0);
            // The "uploaded_posts" Id keeps this grid apart from the bookmarked and liked grids.
            builder.AddAttribute(1, "Id", "uploaded_posts");
            builder.AddAttribute(2, "PostProvider", PostProvider);
            builder.AddAttribute(3, "EnableLayoutSwitch", true);
            builder.CloseComponent();
        }
    }
}
