/*
 * Pages post reports thirty at a time, sending the current Status, UserId and SearchOnlyAnonymous
 * values with each page request. A null Status or UserId is sent as null. Filter changes affect
 * the next loaded page only.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders;

public class PostReportItemsProvider : LoadableItemsProviderBase<PostReport>
{
    private readonly IPostReportService _service;
    

    public PostReportStatus? Status { get; set; }
    public int? UserId { get; set; }
    public bool SearchOnlyAnonymous { get; set; }

    public PostReportItemsProvider(IPostReportService service) : base(30)
    {
        _service = service;
    }

    protected override Task<RangeResponse<PostReport>> Load(RangeRequest request) => 
        _service.List(new ListPostReportDto(request)
        {
            Status = Status,
            SearchOnlyAnonymous = SearchOnlyAnonymous,
            UserId = UserId
        });
}
