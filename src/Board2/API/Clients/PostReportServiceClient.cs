/*
 * Forwards report creation, paged listing and status changes to api/PostReportService/{method}.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Core.Models.Range;

namespace Board2.API.Clients;

public class PostReportServiceClient : ServiceClient<IPostReportService>, IPostReportService
{
    public PostReportServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// A null userId is still sent, as JSON null, in the second slot.
    /// </summary>
    public Task Create(CreatePostReportDto request, int? userId) => Call(nameof(Create), request, userId);
    public Task<RangeResponse<PostReport>> List(ListPostReportDto request) => Call<RangeResponse<PostReport>>(nameof(List), request);
    public Task SetStatus(int reportId, PostReportStatus status) => Call(nameof(SetStatus), reportId, status);
}
