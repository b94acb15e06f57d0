/*
 * Pages the comments for one target and parent through the shared cursor-paging base, using the
 * comment page-size constant. Each page opens a new DI scope to resolve the comment service and
 * passes along whether to include the target. Changing the target id drops the loaded comments and
 * fetches the first page for the new target.
 */
using Board2.Shared.Dto.Comments;
using Board2.Shared.Interfaces.Comments;
using Board2.Shared.Models.Comments;
using Core.Models.Range;

namespace Board2.Blazor.ClientApp.Services.ItemProviders.Comments;

public class PostCommentLoadableItemsProvider<TComment> : LoadableItemsProviderBase<TComment> where TComment : Comment
{
    private readonly IServiceScopeFactory _factory;
    private readonly int? _parentId;
    private readonly bool _includeTarget;
    private int? _targetId;


    public PostCommentLoadableItemsProvider(IServiceScopeFactory factory, int? targetId, int? parentId, bool includeTarget = false) : base(LoadableItemsProviderConstants.POST_COMMENTS)
    {
        _factory = factory;
        _targetId = targetId;
        _parentId = parentId;
        _includeTarget = includeTarget;
    }

    /// <summary>
    /// An unchanged id returns early, so loaded items are kept and nothing is refetched. A new id
    /// goes through Reset, which clears the cursor and items and then loads one page.
    /// </summary>
    public async Task SetTargetId(int? targetId)
    {
        if (_targetId == targetId)
        {
            return;
        }

        _targetId = targetId;
        await Reset();
    }

    protected override async Task<RangeResponse<TComment>> Load(RangeRequest request)
    {
        // The scope, and the service resolved from it, are disposed when this method returns,
        // which is after the awaited List call completes.
        using var scope = _factory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ICommentService<TComment>>();
        return await service.List(new CommentsRangeRequest(request)
        {
            IncludeTarget = _includeTarget
        }, _targetId, _parentId);
    }
}
