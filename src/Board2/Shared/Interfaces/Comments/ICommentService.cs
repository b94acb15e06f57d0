using Board2.Shared.Dto.Comments;
using Core.Models.Range;

namespace Board2.Shared.Interfaces.Comments;

/// <summary>Comments of type T on a target (a post, a playlist); parentId is the comment replied to.</summary>
public interface ICommentService<T>
{
    Task<RangeResponse<T>> List(CommentsRangeRequest request, int? targetId, int? parentId);
    Task Add(int targetId, int? parentId, int userId, string text);
    /// <summary>Returns the comment's like count afterwards.</summary>
    Task<int?> Like(int commentId, int userId);
    Task Delete(int commentId);
}
