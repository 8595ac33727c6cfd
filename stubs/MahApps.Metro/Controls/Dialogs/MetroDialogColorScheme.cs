// Stand-in for MahApps.Metro's MetroDialogColorScheme: Theme gives a dialog the window's background.
namespace MahApps.Metro.Controls.Dialogs
{
    public enum MetroDialogColorScheme
    {
        Theme
    }
}
