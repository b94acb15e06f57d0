namespace Board2.Shared.Dto.Account;

public class ChangePasswordRequest
{
    public string Password { get; set; } = "";
    /// <summary>The current password, which the change must prove.</summary>
    public string OldPassword { get; set; } = "";
}
