/*
 * Files reports on posts, pages them by ListPostReportDto's filters, and records what an admin did
 * with each.
 */
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Models.Posts;
using Core.Models.Range;

namespace Board2.Shared.Interfaces;

public interface IPostReportService
{
    /// <summary>userId is null for a guest.</summary>
    Task Create(CreatePostReportDto request, int? userId);
    Task<RangeResponse<PostReport>> List(ListPostReportDto request);
    /// <summary>
    /// The status is None, Delete, Reject or Postpone.
    /// </summary>
    Task SetStatus(int reportId, PostReportStatus status);
}
