// Stand-in for MahApps.Metro's MetroDialogSettings: the text of a message dialog's button and the dialog's colours.
namespace MahApps.Metro.Controls.Dialogs
{
    public class MetroDialogSettings
    {
        public MetroDialogSettings()
        {
            AffirmativeButtonText = "OK";
            ColorScheme = MetroDialogColorScheme.Theme;
        }

        public string AffirmativeButtonText { get; set; }

        public MetroDialogColorScheme ColorScheme { get; set; }
    }
}
