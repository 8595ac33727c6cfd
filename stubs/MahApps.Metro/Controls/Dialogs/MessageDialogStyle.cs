// Stand-in for MahApps.Metro's MessageDialogStyle: which buttons a message dialog shows (Affirmative: OK only).
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative
    }
}
