// Stand-in for the Board2 back end: registers the feeds, search, tags and post page services.
using Board2.Shared.Interfaces;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Interfaces.Tags;
using Board2.Shared.Models.Comments;

namespace Board2.Server.Feeds;

public static class FeedsArea
{
    public static IServiceCollection AddFeedsArea(this IServiceCollection s) => s
        .AddApi<IPostSearchService, PostSearchService>()
        .AddApi<IPostService, PostService>()
        .AddApi<IPostUserActionService, PostUserActionService>()
        .AddApi<IPostSuggestionsService, PostSuggestionsService>()
        .AddApi<IUserFeedService, UserFeedService>()
        .AddApi<ITagService, TagService>()
        .AddApi<ITagSubscriptionService, TagSubscriptionService>()
        .AddApi<ITagGroupService, TagGroupService>()
        .AddApi<ICommentService<PostComment>, CommentService<PostComment>>()
        .AddApi<ICommentService<PlaylistComment>, CommentService<PlaylistComment>>()
        .AddApi<IPostReportService, PostReportService>();
}
