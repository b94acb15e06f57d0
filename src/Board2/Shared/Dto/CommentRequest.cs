using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto;

/// <summary>The comment form.</summary>
public class CommentRequest
{
    [Required(ErrorMessage = "Required")]
    [MaxLength(2000, ErrorMessage = "Maximum 2000 characters")]
    public string? Text { get; set; }
}
