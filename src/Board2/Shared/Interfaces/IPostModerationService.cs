/*
 * Runs vote-based moderation of uploads. It reads an entry alone or with its neighbours in the
 * pending list, and pages entries and their votes. It also takes a user's vote and sets or rejects
 * an entry's status.
 */
using Board2.Shared.Dto.Moderation;
using Board2.Shared.Enums;
using Board2.Shared.Models.Moderation;
using Core.Models.Range;

namespace Board2.Shared.Interfaces;

public interface IPostModerationService
{
    Task<PostModeration> Get(int id);
    /// <summary>The entry with its previous and next ones.</summary>
    Task<PostModerationModel?> GetModel(int id);
    Task<RangeResponse<PostModeration>> List(SearchPostModerationRequest request);
    Task<RangeResponse<PostModerationVote>> ListVotes(ListPostModerationVotes request);
    Task<PostModerationVote?> GetUserVote(int id, int userId);
    /// <summary>
    /// The vote type counts +1 for Up and -1 for Down, as its enum values show.
    /// </summary>
    Task<PostModerationVote> Vote(int id, int userId, PostModerationVoteType type);
    Task SetStatus(int id, PostModerationStatus status);
    /// <summary>
    /// The message is the reason kept for a rejected entry, as PostModeration.Error holds.
    /// </summary>
    Task Reject(int id, string message);
    Task ApproveAllArtistWorks();
}
