namespace Board2.Shared.Dto.Account;

public class ChangePasswordRequest
{
    public string Password { get; set; } = "";
}
