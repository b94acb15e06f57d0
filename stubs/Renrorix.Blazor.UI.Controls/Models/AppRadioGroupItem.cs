// Stand-in for the maker's UI control library: one option of AppRadioGroup.
namespace Renrorix.Blazor.UI.Controls.Models;

public class AppRadioGroupItem<T>
{
    public string? Title { get; set; }
    public T? Value { get; set; }
}
