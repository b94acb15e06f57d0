using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto.Posts;

public class CreatePostReportDto
{
    public int PostId { get; set; }
    [Required(ErrorMessage = "Required")]
    [MaxLength(1000, ErrorMessage = "Maximum 1000 characters")]
    public string Message { get; set; } = "";
}
