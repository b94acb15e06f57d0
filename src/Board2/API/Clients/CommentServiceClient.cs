/*
 * Sends comment calls for one target kind T to api/CommentService-{T's name}/{method}. For T =
 * PostComment that is CommentService-PostComment, so each closed T reaches its own route.
 */
using Board2.Shared.Dto.Comments;
using Board2.Shared.Interfaces.Comments;
using Core.Models.Range;

namespace Board2.API.Clients;

public class CommentServiceClient<T> : ServiceClient<ICommentService<T>>, ICommentService<T>
{
    public CommentServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// A null targetId or parentId still keeps its slot in the JSON array, sent as null.
    /// </summary>
    public Task<RangeResponse<T>> List(CommentsRangeRequest request, int? targetId, int? parentId) => Call<RangeResponse<T>>(nameof(List), request, targetId, parentId);
    public Task Add(int targetId, int? parentId, int userId, string text) => Call(nameof(Add), targetId, parentId, userId, text);
    public Task<int?> Like(int commentId, int userId) => Call<int?>(nameof(Like), commentId, userId);
    public Task Delete(int commentId) => Call(nameof(Delete), commentId);
}
