namespace Board2.Shared.Models.Posts;

/// <summary>The files a post may have; Post.Has tells which it has.</summary>
public enum PostFileType
{
    // The uploaded file and its full-size renditions.
    Original,
    File_Original,
    File_1080,
    ImageOriginal,
    ImageOriginalAvif,
    // Grid previews.
    Image,
    ImageAvif,
    Preview,
    PreviewFile,
    PreviewImageMedium,
    PreviewImageBig,
    ResizedFront,
    // Videos.
    Video,
    VideoOriginal,
    VideoSource,
    VideoThumbnail,
    Mp4,
    Video_Mp4_Original,
    Video_720_30_x264,
    Video_Av1_Original,
    Video_Mp4_720_30_Av1,
    Video_Hevc_Original,
    Video_Mp4_720_30_Hevc
}
