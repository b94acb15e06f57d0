/*
 * Comment form text; validation fails when Text is null, empty or whitespace.
 */
using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto;

/// <summary>The comment form.</summary>
public class CommentRequest
{
    [Required(ErrorMessage = "Required")]
    public string? Text { get; set; }
}
