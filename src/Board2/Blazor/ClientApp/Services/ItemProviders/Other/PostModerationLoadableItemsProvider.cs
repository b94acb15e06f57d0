/*
 * Pages post moderation entries twenty at a time, always sending the current Status. Because
 * Status is not nullable, leaving it unset sends the enum's default value. Changes take effect on
 * the next loaded page.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Other;

public class PostModerationLoadableItemsProvider : LoadableItemsProviderBase<PostModeration>
{
    private readonly IPostModerationService _service;
    public PostModerationStatus Status { get; set; }

    public PostModerationLoadableItemsProvider(IPostModerationService service) : base(20)
    {
        _service = service;
    }


    protected override Task<RangeResponse<PostModeration>> Load(RangeRequest request) => _service.List(new SearchPostModerationRequest(request)
    {
        Status = Status
    });
}
