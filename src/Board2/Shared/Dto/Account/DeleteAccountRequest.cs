using System.ComponentModel.DataAnnotations;

namespace Board2.Shared.Dto.Account;

public class DeleteAccountRequest
{
    /// <summary>Why the user leaves; optional.</summary>
    [MaxLength(1000, ErrorMessage = "Maximum 1000 characters")]
    public string? Reason { get; set; }
}
