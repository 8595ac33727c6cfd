// Stand-in for MahApps.Metro's message dialog: a message with an OK button whose press completes the dialog's task.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Builds a title, a wrapped message and one default button; the first click completes
    /// WaitForButtonPressAsync with Affirmative, and later clicks change nothing.
    /// </summary>
    internal sealed class MessageDialog : BaseMetroDialog
    {
        private readonly TaskCompletionSource<MessageDialogResult> buttonPressed = new TaskCompletionSource<MessageDialogResult>();

        internal MessageDialog(string title, string message, MetroDialogSettings settings)
        {
            Title = title;

            var affirmativeButton = new Button
            {
                Content = settings.AffirmativeButtonText,
                IsDefault = true,
                MinWidth = 80,
                Margin = new Thickness(0, 15, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            affirmativeButton.Click += (sender, e) => buttonPressed.TrySetResult(MessageDialogResult.Affirmative);

            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(affirmativeButton);
            Content = panel;
        }

        internal Task<MessageDialogResult> WaitForButtonPressAsync()
        {
            return buttonPressed.Task;
        }
    }
}
