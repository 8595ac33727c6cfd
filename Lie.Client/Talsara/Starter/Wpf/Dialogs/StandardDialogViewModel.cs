using System.Threading.Tasks;
using System.Windows.Input;
using Talsara.UI;

namespace Talsara.Starter.Wpf.Dialogs
{
    /// <summary>
    /// Diese Klasse bildet die handhabbare Basis für einen Standard-Dialog innerhalb der Anwendung.
    /// </summary>
    public class StandardDialogViewModel : OverlayDialogViewModel
    {
        public StandardDialogViewModel()
        {
            // Subclasses such as ErrorViewModel overwrite DialogOptions after this constructor has
            // run.
            DialogOptions = DialogOptions.YesNo | DialogOptions.Cancel;
            IsYesCommandEnabled = true;
            ReEvaluateCommandsDelayed();
        }

        public DialogIcon Icon { get; set; }

        public bool IsYesCommandEnabled { get; set; }

        public string Text { get; set; }

        public string ValidationErrors { get; set; }

        protected override bool CanYesCommandExecute()
        {
            if (!IsYesCommandEnabled)
            {
                return false;
            }

            return base.CanYesCommandExecute();
        }

        /// <summary>
        /// This workaround is necessary to re-evaluate commands after a set timespan. If the commands was not evaluated e.g.
        /// YesCommand would be disabled even if it should not as it is enabled (see CanYesCommandExecute).
        /// </summary>
        private async void ReEvaluateCommandsDelayed()
        {
            // Runs as fire-and-forget from the constructor. It waits 200 ms, then forces WPF to
            // query CanExecute on all commands again.
            await Task.Delay(200);
            // Application.Current must not be null here, so this assumes a running WPF
            // application. The requery is marshalled to its dispatcher thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(CommandManager.InvalidateRequerySuggested));
        }
    }
}
