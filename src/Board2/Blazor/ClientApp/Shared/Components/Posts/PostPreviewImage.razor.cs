/*
 * Chooses which stored file variant of a post to show as its preview: the Masonry layout uses the
 * original-size image, AVIF and video files, and every other layout uses the regular ones.
 * Hovering over the preview starts its video through JS interop, and leaving it stops the video.
 */
namespace Board2.Blazor.ClientApp.Shared.Components.Posts;

public partial class PostPreviewImage : ComponentBase
{
	[Parameter, EditorRequired]
	public Post Post { get; set; } = null!;

	[Parameter, EditorRequired]
	public PostGridLayout Layout { get; set; }

	[Parameter]
	public bool OnlyImage { get; set; }

	[Inject] IPostFileResolver FileResolver { get; set; } = null!;
	[Inject] public IJSRuntime JsRuntime { get; set; } = null!;

	private bool HasAvif()
	{
		if (Layout == PostGridLayout.Masonry)
			return Post.Has(PostFileType.ImageOriginalAvif);

		return Post.Has(PostFileType.ImageAvif);
	}

	/// <summary>
	/// For example, Post.Id 42 gives "vpreview_42". OnMouseEnter and OnMouseLeave both use this id
	/// to reach the same video element.
	/// </summary>
	private string GetVideoElementId() => $"vpreview_{Post.Id}";

	private PostFileType GetImg()
	{
		if (Layout == PostGridLayout.Masonry)
			return PostFileType.ImageOriginal;

		return PostFileType.Image;
	}

	private PostFileType GetImgAvif()
	{
		if (Layout == PostGridLayout.Masonry)
			return PostFileType.ImageOriginalAvif;

		return PostFileType.ImageAvif;
	}


	private PostFileType GetVideo()
	{
		if (Layout == PostGridLayout.Masonry)
			return PostFileType.VideoOriginal;

		return PostFileType.Video;
	}

	private void OnMouseEnter()
	{
		JsRuntime.StartVideo(GetVideoElementId());
	}

	private void OnMouseLeave()
	{
		JsRuntime.StopVideo(GetVideoElementId());
	}
}
