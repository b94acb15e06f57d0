namespace Board2.Shared.Enums;

/// <summary>What a mailed callback link does.</summary>
public enum WebCallbackType
{
    /// <summary>Confirms the address of a new account.</summary>
    VerifyEmail,
    /// <summary>Confirms and applies a new address for an account.</summary>
    VerifyEmailChange,
    /// <summary>Lets the user set a new password.</summary>
    RestorePassword
}
