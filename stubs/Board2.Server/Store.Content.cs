// Stand-in for the Board2 back end: the data of uploads, moderation, playlists' followers and likes, contact requests and site meta.
using Board2.Shared.Models;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.UserRelations;

namespace Board2.Server;

public partial class Store
{
    /// <summary>Uploads in moderation, in upload order.</summary>
    public List<PostModeration> Moderations { get; } = new();
    public List<PostModerationVote> ModerationVotes { get; } = new();
    /// <summary>PlaylistFollow and PlaylistLike relations, in the order they were made.</summary>
    public List<UserRelation> PlaylistRelations { get; } = new();
    public List<ContactRequest> ContactRequests { get; } = new();
    public List<SiteDynamicMeta> SiteMetas { get; } = new();
}
