/*
 * Holds a single display name string in the shape of a request object.
 */
namespace Board2.Blazor.ClientApp.Pages.Account.Settings;

public class ChangeDisplayNameRequestDto
{
    public string DisplayName { get; set; }
}
