/*
 * Checks that the overlay dialog builds its commands from DialogOptions and disables them with
 * Enabled.
 */
using Talsara.UI;
using Xunit;

namespace Lie.Tests.TalsaraTests
{
    public class DialogTests
    {
        [Fact]
        public void CommandsSetTheDialogResultAndRequestClosing()
        {
            var dialog = new OverlayDialogViewModel { DialogOptions = DialogOptions.NoYesCancelCommands };
            int closeRequests = 0;
            dialog.CloseOverlayRequested += (s, e) => closeRequests++;

            // NoYesCancel builds no Ok command; each executed command sets DialogResult and asks
            // once to close, so Yes then Cancel leave Cancel and two requests.
            Assert.Null(dialog.OkCommand);
            dialog.YesCommand.Execute(null);
            Assert.Equal(DialogResult.Yes, dialog.DialogResult);
            dialog.CancelCommand.Execute(null);

            Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
            Assert.Equal(2, closeRequests);
        }

        [Fact]
        public void CommandsCannotExecuteWhileTheDialogIsDisabled()
        {
            var dialog = new OverlayDialogViewModel { DialogOptions = DialogOptions.OkCancel };

            // With the dialog disabled, CanExecute is false for the commands the options created.
            dialog.Enabled = false;

            Assert.False(dialog.OkCommand.CanExecute(null));
            Assert.False(dialog.CancelCommand.CanExecute(null));
        }
    }
}
