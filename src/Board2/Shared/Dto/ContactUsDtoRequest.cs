using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto;

/// <summary>The contact form; UserId is null for a guest.</summary>
public class ContactUsDtoRequest
{
    [Required(ErrorMessage = "Required")]
    public string Email { get; set; } = "";
    [Required(ErrorMessage = "Required")]
    public string Subject { get; set; } = "";
    [Required(ErrorMessage = "Required")]
    public string Message { get; set; } = "";
    public int? UserId { get; set; }
}
