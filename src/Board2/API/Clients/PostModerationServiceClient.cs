/*
 * Forwards moderation reads, votes, status changes and rejection to
 * api/PostModerationService/{method} as JSON-array POSTs.
 */
using Board2.Shared.Dto.Moderation;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Core.Models.Range;

namespace Board2.API.Clients;

public class PostModerationServiceClient : ServiceClient<IPostModerationService>, IPostModerationService
{
    public PostModerationServiceClient(HttpClient http) : base(http) { }

    /// <summary>
    /// Get declares a non-null PostModeration, yet an empty body still returns default, which is
    /// null, just as GetModel does.
    /// </summary>
    public Task<PostModeration> Get(int id) => Call<PostModeration>(nameof(Get), id);
    public Task<PostModerationModel?> GetModel(int id) => Call<PostModerationModel?>(nameof(GetModel), id);
    public Task<RangeResponse<PostModeration>> List(SearchPostModerationRequest request) => Call<RangeResponse<PostModeration>>(nameof(List), request);
    public Task<RangeResponse<PostModerationVote>> ListVotes(ListPostModerationVotes request) => Call<RangeResponse<PostModerationVote>>(nameof(ListVotes), request);
    public Task<PostModerationVote?> GetUserVote(int id, int userId) => Call<PostModerationVote?>(nameof(GetUserVote), id, userId);
    public Task<PostModerationVote> Vote(int id, int userId, PostModerationVoteType type) => Call<PostModerationVote>(nameof(Vote), id, userId, type);
    public Task SetStatus(int id, PostModerationStatus status) => Call(nameof(SetStatus), id, status);
    /// <summary>
    /// The rejection message is sent as the second array element, after the id.
    /// </summary>
    public Task Reject(int id, string message) => Call(nameof(Reject), id, message);
    /// <summary>
    /// With no arguments, the call sends an empty JSON array.
    /// </summary>
    public Task ApproveAllArtistWorks() => Call(nameof(ApproveAllArtistWorks));
}
