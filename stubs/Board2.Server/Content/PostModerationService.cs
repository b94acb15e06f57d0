// Stand-in for the Board2 back end: moderation of uploads (votes, approve, reject), in memory.
using Board2.Shared.API;
using Board2.Shared.Dto.Moderation;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models;
using Board2.Shared.Models.Files;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.Posts;
using Core.Enums;
using Core.Models.Range;

namespace Board2.Server.Content;

public class PostModerationService(Store store, Session session) : IPostModerationService
{
    // Renditions the stand-in cannot make (AVIF, AV1, HEVC) are left out of a post's files.
    private static readonly PostFileType[] Unmade =
    [
        PostFileType.ImageAvif, PostFileType.ImageOriginalAvif, PostFileType.Video_Av1_Original,
        PostFileType.Video_Mp4_720_30_Av1, PostFileType.Video_Hevc_Original, PostFileType.Video_Mp4_720_30_Hevc
    ];

    public Task<PostModeration> Get(int id)
    {
        lock (store.Lock)
            return Task.FromResult(Find(id));
    }

    public Task<PostModerationModel?> GetModel(int id)
    {
        lock (store.Lock)
        {
            var current = store.Moderations.FirstOrDefault(e => e.Id == id);
            if (current is null)
                return Task.FromResult<PostModerationModel?>(null);
            // The pending list runs newest first: Prev is the newer neighbour, Next the older one.
            var pending = store.Moderations.Where(e => e.Status == PostModerationStatus.Pending).ToList();
            return Task.FromResult<PostModerationModel?>(new PostModerationModel
            {
                Current = current,
                Prev = pending.Where(e => e.Id > id).MinBy(e => e.Id),
                Next = pending.Where(e => e.Id < id).MaxBy(e => e.Id)
            });
        }
    }

    public Task<RangeResponse<PostModeration>> List(SearchPostModerationRequest request)
    {
        lock (store.Lock)
            return Task.FromResult(store.Moderations
                .Where(e => request.Status == PostModerationStatus.All || e.Status == request.Status)
                .OrderByDescending(e => e.Id).Page(request));
    }

    public Task<RangeResponse<PostModerationVote>> ListVotes(ListPostModerationVotes request)
    {
        lock (store.Lock)
            return Task.FromResult(store.ModerationVotes.Where(e => e.PostModerationId == request.PostModerationId)
                .Reverse().Page(request));
    }

    public Task<PostModerationVote?> GetUserVote(int id, int userId)
    {
        lock (store.Lock)
            return Task.FromResult(store.ModerationVotes.FirstOrDefault(e => e.PostModerationId == id && e.UserId == userId));
    }

    /// <summary>One vote per user on a pending entry; voting again replaces the earlier vote.</summary>
    public Task<PostModerationVote> Vote(int id, int userId, PostModerationVoteType type)
    {
        var account = session.RequireSelf(userId);
        lock (store.Lock)
        {
            var entry = Find(id);
            if (entry.Status != PostModerationStatus.Pending)
                throw Session.Refuse("Voting is closed for this post");
            var vote = store.ModerationVotes.FirstOrDefault(e => e.PostModerationId == id && e.UserId == userId);
            if (vote is null)
                store.ModerationVotes.Add(vote = new PostModerationVote
                {
                    PostModerationId = id, UserId = userId, User = store.FindAccount(userId)?.User ?? account.User, Type = type
                });
            else if (vote.Type != type)
                Count(entry, vote.Type, -1);
            else
                return Task.FromResult(vote);
            vote.Type = type;
            Count(entry, type, 1);
            return Task.FromResult(vote);
        }
    }

    public Task SetStatus(int id, PostModerationStatus status)
    {
        session.RequireAdmin();
        if (status is PostModerationStatus.All)
            throw Session.Refuse("Choose a status");
        lock (store.Lock)
            Change(Find(id), status, null);
        return Task.CompletedTask;
    }

    public Task Reject(int id, string message)
    {
        session.RequireAdmin();
        if (string.IsNullOrWhiteSpace(message))
            throw Session.Refuse("You must provide reason");
        lock (store.Lock)
            Change(Find(id), PostModerationStatus.Rejected, message.Trim());
        return Task.CompletedTask;
    }

    /// <summary>Approves every pending upload whose author is marked Artist.</summary>
    public Task ApproveAllArtistWorks()
    {
        session.RequireAdmin();
        lock (store.Lock)
            foreach (var entry in store.Moderations.Where(e => e.Status == PostModerationStatus.Pending
                         && (store.FindAccount(e.Author.Id)?.User ?? e.Author).Attributes?.Contains(UserAttribute.Artist) == true).ToList())
                Change(entry, PostModerationStatus.Approved, null);
        return Task.CompletedTask;
    }

    private PostModeration Find(int id) => store.Moderations.FirstOrDefault(e => e.Id == id) ?? throw Session.Refuse("Post moderation not found");

    private static void Count(PostModeration entry, PostModerationVoteType type, int delta)
    {
        if (type == PostModerationVoteType.Up)
            entry.VotesUp += delta;
        else
            entry.VotesDown += delta;
    }

    /// <summary>
    /// Approving publishes the upload as a post (once; a post hidden by leaving Approved is shown again);
    /// leaving Approved hides the post as Deleted.
    /// </summary>
    private void Change(PostModeration entry, PostModerationStatus status, string? error)
    {
        var post = store.Posts.FirstOrDefault(e => e.Id == entry.PostId);
        entry.Status = status;
        entry.Error = error;
        if (status != PostModerationStatus.Approved)
        {
            if (post is not null)
                post.Status = PostStatus.Deleted;
            return;
        }
        if (post is not null)
        {
            post.Status = PostStatus.Ready;
            return;
        }
        var original = store.Files[ContentArea.ModerationFile(entry.Id, PostModerationFileType.Original)];
        var extension = MimeExtension(original.ContentType);
        var now = DateTime.UtcNow;
        post = new Post
        {
            Id = store.NextId(),
            Type = entry.Type,
            Status = PostStatus.Ready,
            Width = entry.Width,
            Height = entry.Height,
            Duration = entry.Duration,
            Created = now,
            Posted = now,
            Uploader = store.FindAccount(entry.Author.Id)?.User ?? entry.Author,
            Tags = (entry.Tags ?? []).Select(store.GetOrCreateTag).Distinct().ToArray(),
            Data = new PostData { Sources = entry.Sources },
            // A picture has the picture renditions, a video every rendition but the pictures' own.
            Files = Enum.GetValues<PostFileType>()
                .Where(e => !Unmade.Contains(e) && (entry.Type == PostType.Video || !(e.ToString().StartsWith("Video") || e == PostFileType.Mp4)))
                .Select(e => new PostFile { Type = e, Extension = extension }).ToList()
        };
        // Every file name a client may ask for serves the uploaded bytes.
        foreach (var type in Enum.GetValues<PostFileType>())
            store.Files[FileRoutes.GetPostFile(post.Id, type)] = original;
        store.Posts.Add(post);
        (post.Uploader.Data ??= new UserData()).PostsUploaded++;
        entry.PostId = post.Id;
    }

    private static string MimeExtension(string contentType) => contentType.Split('/')[^1] switch
    {
        "jpeg" => "jpg",
        "quicktime" => "mov",
        "svg+xml" => "svg",
        var e => e
    };
}
