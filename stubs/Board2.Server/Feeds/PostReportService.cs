// Stand-in for the Board2 back end: reports on posts, sent from the post page and handled by admins.
using Board2.Shared.Dto.Posts;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Core.Models.Range;

namespace Board2.Server.Feeds;

public class PostReportService(Store store, Session session) : IPostReportService
{
    public Task Create(CreatePostReportDto request, int? userId)
    {
        if (userId is { } id)
            session.RequireSelf(id);
        lock (store.Lock)
        {
            Feed.FindPost(store, request.PostId);
            store.PostReports.Add(new PostReport
            {
                Id = store.NextId(), PostId = request.PostId, UserId = userId, Message = request.Message, Created = DateTime.UtcNow
            });
        }
        return Task.CompletedTask;
    }

    /// <summary>The newest first, each with its post (tags, data), reporter and the post's report count.</summary>
    public Task<RangeResponse<PostReport>> List(ListPostReportDto request)
    {
        session.RequireAdmin();
        lock (store.Lock)
        {
            var page = store.PostReports
                .Where(e => (request.Status is null || e.Status == request.Status)
                    && (request.UserId is null || e.UserId == request.UserId)
                    && (!request.SearchOnlyAnonymous || e.UserId is null))
                .OrderByDescending(e => e.Created).ThenByDescending(e => e.Id).Page(request);
            var counts = Feed.TagCounts(store);
            return Task.FromResult(new RangeResponse<PostReport>
            {
                Items = page.Items.Select(e => new PostReport
                {
                    Id = e.Id, PostId = e.PostId, UserId = e.UserId, Message = e.Message, Created = e.Created, Status = e.Status,
                    Post = store.Posts.FirstOrDefault(p => p.Id == e.PostId) is { } post ? Feed.Copy(store, post, counts, true) : null,
                    User = e.UserId is { } user ? Feed.UserOf(store, user) : null,
                    TotalReports = store.PostReports.Count(r => r.PostId == e.PostId)
                }).ToList(),
                Cursor = page.Cursor
            });
        }
    }

    /// <summary>Delete deletes the post and closes the post's open reports with it; Reject and Postpone mark this report.</summary>
    public Task SetStatus(int reportId, PostReportStatus status)
    {
        session.RequireAdmin();
        lock (store.Lock)
        {
            var report = store.PostReports.FirstOrDefault(e => e.Id == reportId) ?? throw Session.Refuse("Report not found");
            report.Status = status;
            if (status == PostReportStatus.Delete)
            {
                if (store.Posts.FirstOrDefault(e => e.Id == report.PostId) is { } post)
                    post.Status = PostStatus.Deleted;
                foreach (var open in store.PostReports.Where(e => e.PostId == report.PostId && e.Status is PostReportStatus.None or PostReportStatus.Postpone))
                    open.Status = PostReportStatus.Delete;
            }
        }
        return Task.CompletedTask;
    }
}
