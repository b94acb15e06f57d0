/*
 * Renders one post moderation entry as a card. The card shows a thumbnail background with the
 * author's avatar overlaid, an optional error badge, up- and down-vote counts, and a media info
 * line. All data comes from the Item parameter. The card adds no click handling of its own,
 * because PostModerationGrid wraps each card in a link. The scope attribute appears both through
 * AddAttribute and inside the static markup strings, so every element matches the component's
 * isolated CSS.
 */
using Board2.Blazor.ClientApp.Shared.Components;
using Board2.Shared.Enums;
using Board2.Shared.Extensions;
using Board2.Shared.Interfaces;
using Board2.Shared.Models.Moderation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Board2.Blazor.ClientApp.Pages.Community.Components;

public class PostModerationItem : ComponentBase
{
	private const string ScopeAttribute = "b-8ge1v3e6in";

	/// <summary>
	/// The parent must supply Item. The null-forgiving default means a missing parameter fails when
	/// rendering dereferences it.
	/// </summary>
	[Parameter][EditorRequired] public PostModeration Item { get; set; } = null!;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "card b-card b-hover_foreground");
		builder.AddAttribute(2, ScopeAttribute);

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "background");
		builder.AddAttribute(5, "style", GetThumbnailBackground());
		builder.AddAttribute(6, ScopeAttribute);

		// The badge appears only for non-empty, non-whitespace error text. The text is added with
		// AddContent, so it renders as a text node rather than as markup.
		if (!string.IsNullOrWhiteSpace(Item.Error))
		{
			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "b-box-details_top-left");
			builder.AddAttribute(9, ScopeAttribute);
			// Markup content bypasses AddAttribute, so the scope attribute is written literally
			// inside the string.
			builder.AddMarkupContent(10, "<span class=\"material-icons b-text-error icon\" translate=\"no\" b-8ge1v3e6in>warning</span>\n                ");
			builder.OpenElement(11, "span");
			builder.AddAttribute(12, "class", "b-text-primary text");
			builder.AddAttribute(13, ScopeAttribute);
			builder.AddContent(14, Item.Error);
			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(15, "div");
		builder.AddAttribute(16, "class", "user-avatar");
		builder.AddAttribute(17, ScopeAttribute);
		// The avatar is drawn at size 48 with its attributes shown, on top of the thumbnail
		// background.
		builder.OpenComponent<AppUserAvatar>(18);
		builder.AddAttribute(19, "ShowAttributes", true);
		builder.AddAttribute(20, "CssClass", "avatar");
		builder.AddAttribute(21, "User", Item.Author);
		builder.AddAttribute(22, "Size", 48);
		builder.CloseComponent();
		builder.CloseElement();

		builder.CloseElement();
		builder.AddMarkupContent(23, "\n    ");

		builder.OpenElement(24, "div");
		builder.AddAttribute(25, "class", "info");
		builder.AddAttribute(26, ScopeAttribute);
		builder.OpenElement(27, "div");
		builder.AddAttribute(28, "class", "flex");
		builder.AddAttribute(29, ScopeAttribute);

		builder.OpenElement(30, "div");
		builder.AddAttribute(31, "class", "stat");
		builder.AddAttribute(32, ScopeAttribute);
		builder.AddMarkupContent(33, "<span class=\"icon material-icons\" translate=\"no\" b-8ge1v3e6in>thumb_up</span>\n                ");
		builder.OpenElement(34, "span");
		builder.AddAttribute(35, "class", "title b-text-secondary");
		builder.AddAttribute(36, ScopeAttribute);
		// Each vote count renders as text beside its icon span.
		builder.AddContent(37, Item.VotesUp);
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(38, "\n            ");

		builder.OpenElement(39, "div");
		builder.AddAttribute(40, "class", "stat");
		builder.AddAttribute(41, ScopeAttribute);
		builder.AddMarkupContent(42, "<span class=\"icon material-icons\" translate=\"no\" b-8ge1v3e6in>thumb_down</span>\n                ");
		builder.OpenElement(43, "span");
		builder.AddAttribute(44, "class", "title b-text-secondary");
		builder.AddAttribute(45, ScopeAttribute);
		builder.AddContent(46, Item.VotesDown);
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(47, "\n    ");

		builder.OpenElement(48, "div");
		builder.AddAttribute(49, "class", "p-8 flex");
		builder.AddAttribute(50, ScopeAttribute);
		builder.OpenElement(51, "span");
		builder.AddAttribute(52, "class", "media-info-title b-text-primary b-text-shrink");
		builder.AddAttribute(53, ScopeAttribute);
		// The footer line is whatever the GetMediaInfoAsString extension returns for the entry.
		builder.AddContent(54, Item.GetMediaInfoAsString());
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}

	/// <summary>
	/// The inline style wraps the thumbnail path from GetFilePath in double quotes inside url(),
	/// and this path sets the card's background image.
	/// </summary>
	private string GetThumbnailBackground()
	{
		return $"background-image: url(\"{Item.GetFilePath(PostModerationFileType.Thumbnail, true)}\")";
	}
}
