/*
 * Holds the state for stepping between posts: the loaded posts, one provider for the next and one
 * for the previous direction, the current and next post ids, and flags for moving or loading
 * further.
 */
using Board2.Blazor.ClientApp.Services.PostProviders;
using Board2.Shared.Dto.Posts;
using Board2.Shared.Models.Posts;

namespace Board2.Blazor.ClientApp.Services.State;

public class PostNavigationState
{
    public int? CurrentPostId;
    
    public PostProviderBase? ProviderNext { get; set; }
    public PostProviderBase? ProviderPrev { get; set; }
    
    public bool CanGoPrev { get; set; }
    public bool CanGoNext { get; set; }
    public bool CanLoadNext { get; set; }
    public bool CanLoadPrev { get; set; }
    public int? NextPostId { get; set; }
    
    public List<Post> Items { get; } = new List<Post>();
    
    public SearchPostsRequest? PrevSearchRequest { get; set; }
    
    /// <summary>
    /// The four CanGo and CanLoad flags keep their values.
    /// </summary>
    public void Clear()
    {
        Items.Clear();
        ProviderNext = null;
        ProviderPrev = null;
        NextPostId = null;
        PrevSearchRequest = null;
        CurrentPostId = null;
    }
}
