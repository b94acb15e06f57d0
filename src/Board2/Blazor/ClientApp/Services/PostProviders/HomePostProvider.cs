/*
 * Feeds the home list from the root search, optionally narrowed to one selected tag and to one
 * uploader.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Microsoft.Extensions.DependencyInjection;

namespace Board2.Blazor.ClientApp.Services.PostProviders;

public class HomePostProvider : PostProviderBase
{
    protected override int ProviderId => (int)PostProviderId.Root;
    public override string HumanName => "Home";
    public string? SelectedTag { get; set; }
    public int? UploaderId { get; set; }
    
    protected override string GetNavData()
    {
        return SelectedTag!;
    }
    
    public HomePostProvider(IServiceScopeFactory factory) : base(factory)
    {
    }

    public override Task<SearchPostsResponse?> Search(IPostSearchService service, SearchPostsRequest request)
    {
        // With a tag selected, the request is cloned and given its own IncludeTags list before the
        // tag is added, so the caller's list object is never changed.
        if (SelectedTag != null)
        {
            request = request.CloneModel();
            request.IncludeTags = request.IncludeTags == null ? new List<string>() : new List<string>(request.IncludeTags);
            request.IncludeTag(SelectedTag);
        }

        // Without a selected tag no clone is made, so UploaderId is set on the request object the
        // caller passed.
        if (UploaderId != null)
        {
            request.UploaderId = UploaderId;
        }
        
        return service.SearchRoot(request);
    }
}
