// Stand-in for MahApps.Metro's DialogManager: shows and hides dialogs on a MetroWindow's dialog layer and shows message dialogs.
using System.Threading.Tasks;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogManager
    {
        /// <summary>
        /// Completes once the dialog is on the window's dialog layer; runs on the window's dispatcher.
        /// </summary>
        public static Task ShowMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            return window.Dispatcher.InvokeAsync(() => window.AddDialog(dialog)).Task;
        }

        /// <summary>
        /// Completes once the dialog is off the window's dialog layer. Fails when the dialog is not shown there.
        /// </summary>
        public static Task HideMetroDialogAsync(this MetroWindow window, BaseMetroDialog dialog)
        {
            return window.Dispatcher.InvokeAsync(() => window.RemoveDialog(dialog)).Task;
        }

        /// <summary>
        /// Shows the message with its button(s) and completes, with the button pressed, when the user has closed it.
        /// </summary>
        public static async Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var dialog = await window.Dispatcher.InvokeAsync(() => new MessageDialog(title, message, settings)).Task;
            if (settings.ColorScheme == MetroDialogColorScheme.Theme)
            {
                await window.Dispatcher.InvokeAsync(() => dialog.Background = window.Background).Task;
            }

            await window.ShowMetroDialogAsync(dialog);
            var result = await dialog.WaitForButtonPressAsync();
            await window.HideMetroDialogAsync(dialog);
            return result;
        }
    }
}
