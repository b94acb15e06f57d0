using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto;

/// <summary>The contact form; UserId is null for a guest.</summary>
public class ContactUsDtoRequest
{
    [Required(ErrorMessage = "Required")]
    [EmailAddress(ErrorMessage = "Invalid email")]
    public string Email { get; set; } = "";
    [Required(ErrorMessage = "Required")]
    [MaxLength(200, ErrorMessage = "Maximum 200 characters")]
    public string Subject { get; set; } = "";
    [Required(ErrorMessage = "Required")]
    [MaxLength(5000, ErrorMessage = "Maximum 5000 characters")]
    public string Message { get; set; } = "";
    public int? UserId { get; set; }
}
