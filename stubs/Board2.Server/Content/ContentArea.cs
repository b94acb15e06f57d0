// Stand-in for the Board2 back end: the upload, moderation, playlists and admin area (contact requests, site meta, jobs).
using Board2.API;
using Board2.Shared.Enums;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Board2.Shared.Models.Posts;
using Board2.Shared.Models.UserRelations;
using Core.Exceptions;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.StaticFiles;

namespace Board2.Server.Content;

/// <summary>
/// Registers the playlist, moderation, contact and site-meta services with the API, plus one job
/// list that is also run as a hosted service, and maps two endpoints of its own. The upload
/// endpoint needs a signed-in user, raises the body and multipart limits to MaxUpload, and reads
/// the "file" form part into memory for Upload. Upload refuses empty files, types other than
/// picture or video, and tags of the "prohibited" group. It then stores the same bytes under each
/// moderation file path and adds a pending moderation entry. A refusal from either endpoint comes
/// back as a 400 with its error.
/// </summary>
public static class ContentArea
{
    // The client allows files up to 300 MiB; the rest is room for the form around the file.
    private const long MaxUpload = 320L * 1024 * 1024;

    public static IServiceCollection AddContentArea(this IServiceCollection s) => s
        .AddApi<IPostModerationService, PostModerationService>()
        .AddApi<IPlaylistService, PlaylistService>()
        .AddApi<IPlaylistSearchService, PlaylistSearchService>()
        .AddApi<IUserRelationService<PlaylistFollow>, PlaylistRelationService<PlaylistFollow>>()
        .AddApi<IUserRelationService<PlaylistLike>, PlaylistRelationService<PlaylistLike>>()
        .AddApi<IContactService, ContactService>()
        .AddApi<ISiteDynamicMetaService, SiteDynamicMetaService>()
        .AddSingleton<ContentJobs>()
        .AddHostedService(p => p.GetRequiredService<ContentJobs>());

    public static void MapContentArea(this WebApplication app)
    {
        app.MapPost("api/post-upload", async (HttpContext context, Store store, Session session) =>
        {
            try
            {
                var author = session.RequireUser();
                if (context.Features.Get<IHttpMaxRequestBodySizeFeature>() is { IsReadOnly: false } size)
                    size.MaxRequestBodySize = MaxUpload;
                context.Features.Set<IFormFeature>(new FormFeature(context.Request, new FormOptions { MultipartBodyLengthLimit = MaxUpload }));
                if (!context.Request.HasFormContentType)
                    throw Session.Refuse("Choose a file to upload");
                var form = await context.Request.ReadFormAsync();
                var file = form.Files.GetFile("file") ?? throw Session.Refuse("Choose a file to upload");
                using var bytes = new MemoryStream();
                await file.CopyToAsync(bytes);
                return Results.Json(Upload(store, author, bytes.ToArray(), file.FileName, form["tags"], form["sources"]), ServiceRoute.Json);
            }
            catch (ApiException e)
            {
                return Results.Json(e.Error, ServiceRoute.Json, statusCode: StatusCodes.Status400BadRequest);
            }
        });
        app.MapGet("api/background-jobs", (ContentJobs jobs, Session session) =>
        {
            try
            {
                session.RequireAdmin();
                return Results.Json(jobs.List(), ServiceRoute.Json);
            }
            catch (ApiException e)
            {
                return Results.Json(e.Error, ServiceRoute.Json, statusCode: StatusCodes.Status400BadRequest);
            }
        });
    }

    /// <summary>Keeps the file at the moderation paths and opens a pending moderation entry for it.</summary>
    private static PostModeration Upload(Store store, Account author, byte[] data, string fileName, IEnumerable<string?> tags, IEnumerable<string?> sources)
    {
        if (data.Length == 0)
            throw Session.Refuse("The file is empty");
        if (!new FileExtensionContentTypeProvider().TryGetContentType(fileName, out var contentType)
            || !(contentType.StartsWith("image/") || contentType.StartsWith("video/")))
            throw Session.Refuse("Only pictures and videos can be uploaded");
        var values = tags.Select(e => e?.Trim() ?? "").Where(e => e.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        lock (store.Lock)
        {
            // Tags of the admins' "prohibited" group may not be uploaded.
            var prohibited = store.TagGroups.GetValueOrDefault("prohibited") ?? [];
            var refused = store.Tags.Where(e => prohibited.Contains(e.Id)).Select(e => e.Value)
                .FirstOrDefault(e => values.Contains(e, StringComparer.OrdinalIgnoreCase));
            if (refused is not null)
                throw Session.Refuse($"The tag \"{refused}\" is prohibited");
            var (width, height) = MeasureImage(data);
            var entry = new PostModeration
            {
                Id = store.NextId(),
                Status = PostModerationStatus.Pending,
                Author = author.User,
                Type = contentType.StartsWith("video/") ? PostType.Video : PostType.Image,
                Tags = values,
                Sources = sources.Select(e => e?.Trim() ?? "").Where(e => e.Length > 0).Distinct().ToArray(),
                Width = width,
                Height = height
            };
            // There is no thumbnail maker here: the thumbnail is the file itself.
            var stored = new StoredFile(data, contentType);
            foreach (var type in Enum.GetValues<PostModerationFileType>())
                store.Files[ModerationFile(entry.Id, type)] = stored;
            store.Moderations.Add(entry);
            return entry;
        }
    }

    public static string ModerationFile(int id, PostModerationFileType type) => $"/files/moderation/{id}/{type}";

    /// <summary>The size of a PNG, GIF or JPEG picture from its header, or of an MP4 video; (0, 0) for anything else.</summary>
    private static (int Width, int Height) MeasureImage(byte[] b)
    {
        if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            return (b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
        if (b.Length > 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
            return (b[6] | b[7] << 8, b[8] | b[9] << 8);
        // JPEG: walk the segments up to the first start-of-frame one (C0-CF but C4, C8, CC).
        for (var i = 2; b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 && i + 8 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
            if (b[i + 1] is >= 0xC0 and <= 0xCF and not 0xC4 and not 0xC8 and not 0xCC)
                return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
        // MP4: a track header box ("tkhd") ends with the track's width and height as 16.16 numbers (0 for sound).
        for (var i = b.AsSpan().IndexOf("tkhd"u8); i >= 4; i = b.AsSpan(i + 4).IndexOf("tkhd"u8) is >= 0 and var next ? i + 4 + next : -1)
        {
            var end = i - 4 + (b[i - 4] << 24 | b[i - 3] << 16 | b[i - 2] << 8 | b[i - 1]);
            if (end <= b.Length && end >= i + 8 && (b[end - 8] << 8 | b[end - 7]) is > 0 and var width && (b[end - 4] << 8 | b[end - 3]) is > 0 and var height)
                return (width, height);
        }
        return (0, 0);
    }

}
