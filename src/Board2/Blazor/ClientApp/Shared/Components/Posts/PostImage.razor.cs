/*
 * Chooses which stored file variant of a post to show and computes inline size styles for its
 * image or video. The video choices prefer 720p encodes over originals. The AV1 and HEVC choices
 * return null when their feature flag is off or no matching file exists. The styles come from the
 * post's stored width and height, scaled so the short side is 720 pixels.
 */
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Posts;
using Board2.Shared.Settings;
using Microsoft.AspNetCore.Components;

namespace Board2.Blazor.ClientApp.Shared.Components.Posts;

public partial class PostImage : ComponentBase
{
    [EditorRequired, Parameter] public required Post Post { get; set; }

    [Inject] private IPostFileResolver FileResolver { get; set; }
    [Inject] public required ClientAppSettings AppSettings { get; set; }

    private PostFileType GetVideoType()
    {
        if (Post.Has(PostFileType.Video_720_30_x264))
        {
            return PostFileType.Video_720_30_x264;
        }

        // Falls back to the original MP4 whenever there is no 720p x264 file.
        return PostFileType.Video_Mp4_Original;
    }

    private PostFileType? GetVideoTypeAv1()
    {
        // A null Features does not match this pattern, so AV1 stays enabled unless the flag is
        // explicitly false.
        if (AppSettings.Features is { UseAv1: false })
        {
            return null;
        }

        if (Post.Has(PostFileType.Video_Mp4_720_30_Av1))
        {
            return PostFileType.Video_Mp4_720_30_Av1;
        }

        if (Post.Has(PostFileType.Video_Av1_Original))
        {
            return PostFileType.Video_Av1_Original;
        }

        return null;
    }

    private PostFileType? GetVideoTypeHevc()
    {
        if (AppSettings.Features is { UseHevc: false })
        {
            return null;
        }

        if (Post.Has(PostFileType.Video_Mp4_720_30_Hevc))
        {
            return PostFileType.Video_Mp4_720_30_Hevc;
        }

        if (Post.Has(PostFileType.Video_Hevc_Original))
        {
            return PostFileType.Video_Hevc_Original;
        }

        return null;
    }
    
    private string GetStyleForVideo()
    {
        // A zero dimension would make the scaling below divide by zero.
        if (Post.Width == 0 || Post.Height == 0)
        {
            return null;
        }
        
        var type = GetVideoType();

        int width = 0, height = 0;
        
        switch (type)
        {
            case PostFileType.Video_Mp4_Original:
                width = Post.Width;
                height = Post.Height;
                break;

            case PostFileType.Video_720_30_x264:
                // Scales the short side to 720: 1920x1080 gives 1280x720, and 1080x1920 gives
                // 720x1280.
                if (Post.Width > Post.Height)
                {
                    height = 720;
                    width = (int)(Post.Width * (float)height / Post.Height);
                }
                else
                {
                    width = 720;
                    height = (int)(Post.Height * (float)width / Post.Width);
                }
                break;

            default:
                return null;
        }

        if (width == 0 || height == 0)
        {
            return null;
        }

        // Only landscape video gets a style, with the height capped at 720; portrait and square
        // video return null.
        if (width > height)
        {
            height = Math.Min(height, 720);
            return $"max-height:{height}px;width:auto;max-width: 100%;";
        }

        return null;
    }

    private string? GetStyleForImg()
    {
        if (Post.Width > Post.Height)
        {
            // Landscape images get the width that matches a 720-pixel height: 1600x900 gives
            // max-width 1280px.
            var width = (int)(720f  * (float)Post.Width / Post.Height);
            return $"max-width: {width}px;";
        }

        return null;
    }

    private string GetImage()
    {
        if (Post.Has(PostFileType.File_1080))
        {
            return FileResolver.GetUrl(Post, PostFileType.File_1080);
        }

        return FileResolver.GetUrl(Post, PostFileType.File_Original);
    }
    
    private bool IsTallImage()
    {
        // This is integer division, so 1000x2500 gives 2 and is not tall, while 1000x3000 gives 3
        // and is.
        return Post.Width > 0 && (Post.Height / Post.Width) > 2;
    }
}
