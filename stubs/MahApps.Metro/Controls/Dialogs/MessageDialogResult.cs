// Stand-in for MahApps.Metro's MessageDialogResult: the button that closed a message dialog.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult
    {
        Affirmative
    }
}
