/*
 * Supplies pages of votes for one post moderation entry. Each range request from the base loader
 * is wrapped in a ListPostModerationVotes query that carries Id and is sent to the moderation
 * service.
 */
using Board2.Blazor.ClientApp.Services.ItemProviders;
using Board2.Shared.Dto.Moderation;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Pages.Moderation;

public class PostModerationVotesProvider : LoadableItemsProviderBase<PostModerationVote>
{
    private readonly IPostModerationService _service;
    /// <summary>
    /// Read on every Load, so a change takes effect on the next page requested.
    /// </summary>
    public int Id { get; set; }
    
    public PostModerationVotesProvider(IPostModerationService service, int id) : base(20)
    {
        _service = service;
        Id = id;
    }

    protected override async Task<RangeResponse<PostModerationVote>> Load(RangeRequest request)
    {
        return await _service.ListVotes(new ListPostModerationVotes(request)
        {
            PostModerationId = Id
        });
    }
}
