/*
 * The kind of media a post holds: a still picture or a video.
 */
namespace Board2.Shared.Models.Posts;

public enum PostType
{
    Image,
    Video
}
