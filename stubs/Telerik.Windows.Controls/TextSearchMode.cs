// Stand-in for Telerik UI for WPF's TextSearchMode: how typed text matches an item's text.
namespace Telerik.Windows.Controls
{
    public enum TextSearchMode
    {
        StartsWith,

        Contains
    }
}
