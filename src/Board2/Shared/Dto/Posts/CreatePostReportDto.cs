/*
 * A report on a post; the Required check refuses an empty Message, and IPostReportService.Create
 * adds the sender.
 */
using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto.Posts;

public class CreatePostReportDto
{
    public int PostId { get; set; }
    [Required(ErrorMessage = "Required")]
    public string Message { get; set; } = "";
}
