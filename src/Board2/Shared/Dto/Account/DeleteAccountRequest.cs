namespace Board2.Shared.Dto.Account;

public class DeleteAccountRequest
{
    /// <summary>Why the user leaves; optional.</summary>
    public string? Reason { get; set; }
}
