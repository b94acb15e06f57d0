using Board2.Shared.Enums;

namespace Board2.Shared.Models;

/// <summary>A message sent through the contact form, as admins list it.</summary>
public class ContactRequest
{
    public int Id { get; set; }
    /// <summary>Null for a guest.</summary>
    public int? UserId { get; set; }
    public User? User { get; set; }
    public string Email { get; set; } = "";
    public string Subject { get; set; } = "";
    public string Message { get; set; } = "";
    public string? Ip { get; set; }
    /// <summary>The country of the sender's address now, and when the request was made.</summary>
    public string? CountryIso { get; set; }
    public string? CreatedInCountryIso { get; set; }
    public DateTime Created { get; set; }
    public ContactUsRequestStatus Status { get; set; }
}
