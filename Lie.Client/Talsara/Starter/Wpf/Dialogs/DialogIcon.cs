/*
 * Names the icon a dialog shows; None is the zero default.
 */
using Talsara.Starter.Wpf.Dialogs;

namespace Talsara.Starter.Wpf.Dialogs
{
    public enum DialogIcon
    {
        None,
        Question,
        Warning,
        Error,
        Info
    }
}
