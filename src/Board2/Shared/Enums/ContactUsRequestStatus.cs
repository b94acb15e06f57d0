namespace Board2.Shared.Enums;

public enum ContactUsRequestStatus
{
    /// <summary>Not processed yet.</summary>
    None,
    Processed
}
