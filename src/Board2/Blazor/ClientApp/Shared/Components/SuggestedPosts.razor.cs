/*
 * Shows posts suggested for PostId in a PostGrid fed by a PreparedPostProvider. On every parameter
 * set it resolves IPostSuggestionsService from a fresh scope, loads the list through CacheState
 * and either creates the provider or refills the existing one. Nothing renders until the first
 * load has produced a provider.
 */
using Board2.Blazor.ClientApp.Services;
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Shared.Components;

public class SuggestedPosts : ComponentBase
{
    [Parameter] public int PostId { get; set; }
    [Inject] public CacheState CacheState { get; set; }
    [Inject] public IServiceScopeFactory ServiceScopeFactory { get; set; }
    public PreparedPostProvider? PostProvider { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (PostProvider != null)
        {
            builder.OpenComponent<PostGrid>(0);
            builder.AddAttribute(1, "Layout", PostGridLayout.Grid);
            builder.AddAttribute(2, "PostProvider", PostProvider);
            builder.AddAttribute(3, "UseCacheState", false);
            builder.CloseComponent();
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // The scope is disposed once the posts are loaded, so the resolved service is not kept
        // beyond this call.
        using (var scope = ServiceScopeFactory.CreateScope())
        {
            var service = scope.ServiceProvider.GetRequiredService<IPostSuggestionsService>();
            // Cached per PostId.
            var posts = await CacheState.Get<List<Post>>($"/suggested_posts/{PostId}", async () => await service.Get(PostId));
            // Reusing the provider keeps the same instance bound to PostGrid when only PostId
            // changes.
            if (PostProvider == null)
            {
                PostProvider = new PreparedPostProvider(posts);   
            }
            else
            {
                PostProvider.SetPosts(posts);
            }
        }
        
        await base.OnParametersSetAsync();
    }
}
