// Stand-in for the maker's UI control library: AppInput as a multi-line text area.
namespace Renrorix.Blazor.UI.Controls.Components;

public class AppAreaInput : AppInput
{
    protected override bool Multiline => true;
}
