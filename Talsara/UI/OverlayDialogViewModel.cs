using System;
using System.Linq;
using System.Windows.Input;
using Talsara.UI.Commands;

namespace Talsara.UI
{
    /// <summary>
    /// The buttons present depend on the DialogOptions flags; each button command sets DialogResult
    /// and then raises CloseOverlayRequested.
    /// </summary>
    public class OverlayDialogViewModel : PortableViewModel
    {
        #region Fields

        private ICommand cancelCommand;
        private DialogOptions dialogOptions;
        private DialogResult dialogResult;
        private ICommand noCommand;
        private ICommand okCommand;
        private DialogSeverity severity;
        private ICommand yesCommand;
        private object content;
        private EventHandler closeOverlayRequested;

        #endregion Fields

        #region Constructors

        public OverlayDialogViewModel()
        {
            // A new dialog shows only an Ok button until DialogOptions is changed.
            DialogOptions = DialogOptions.Ok;
        }

        #endregion Constructors

        #region Properties

        public ICommand CancelCommand
        {
            get
            {
                // Returns null once disposed or when the button is absent, so the bound button
                // gets no command.
                if (Disposed) { return null; }
                if (!HasCancelButton) { return null; }
                // Created lazily and cached, so a CanExecuteChanged subscriber keeps seeing the
                // same instance. Enabled is checked before the overridable check.
                return cancelCommand ?? (cancelCommand = new RelayCommand(CancelCommandExecute,
                                                                  () => (Enabled && CanCancelCommandExecute())));
            }
        }

        public Object Content
        {
            // With no content set, the dialog view model itself is shown as the content.
            get { return content ?? this; }
            set
            {
                if (content == value) { return; }
                content = value;
                OnPropertyChanged(() => Content);
            }
        }

        public DialogOptions DialogOptions
        {
            get { return dialogOptions; }
            set
            {
                if (dialogOptions == value) { return; }
                // Changing the options does not reset commands that were already created, and the
                // Has...Button properties raise no change notification of their own.
                dialogOptions = value;
                OnPropertyChanged(() => DialogOptions);
            }
        }

        /// <summary>
        ///     Gets the result of the overlay dialog.
        /// </summary>
        public DialogResult DialogResult
        {
            get { return dialogResult; }
            // Only the button commands set this, so the result stays at its default value until a
            // button is used.
            private set
            {
                if (dialogResult == value) { return; }
                dialogResult = value;
                OnPropertyChanged(() => DialogResult);
            }
        }

        public bool HasCancelButton
        {
            get { return dialogOptions.HasFlag(DialogOptions.Cancel); }
        }

        public bool HasNoButton
        {
            get { return dialogOptions.HasFlag(DialogOptions.No); }
        }

        public bool HasOkButton
        {
            get { return dialogOptions.HasFlag(DialogOptions.Ok); }
        }

        public bool HasYesButton
        {
            get { return dialogOptions.HasFlag(DialogOptions.Yes); }
        }

        public ICommand NoCommand
        {
            get
            {
                if (Disposed) { return null; }
                if (!HasNoButton) { return null; }
                return noCommand ?? (noCommand = new RelayCommand(NoCommandExecute,
                                                                  () => (Enabled && CanNoCommandExecute())));
            }
        }

        public ICommand OkCommand
        {
            get
            {
                if (Disposed) { return null; }
                if (!HasOkButton) { return null; }
                return okCommand ?? (okCommand = new RelayCommand(OkCommandExecute,
                                                                  () => ((Enabled && CanOkCommandExecute()))));
            }
        }

        public DialogSeverity Severity
        {
            get { return severity; }
            set
            {
                if (severity == value) { return; }
                severity = value;
                OnPropertyChanged(() => Severity);
            }
        }

        /// <summary>
        ///     Invokes the command for the 'Yes' button.
        /// </summary>
        public ICommand YesCommand
        {
            get
            {
                if (Disposed) { return null; }
                if (!HasYesButton) { return null; }
                return yesCommand ?? (yesCommand = new RelayCommand(YesCommandExecute,
                                                                  () => (Enabled && CanYesCommandExecute())));
            }
        }

        #endregion Properties

        #region Events

        public event EventHandler CloseOverlayRequested
        {
            add
            {
                // Prevents the same handler from being added twice, so a close request is handled
                // only once per subscriber.
                if (closeOverlayRequested == null || !closeOverlayRequested.GetInvocationList().Contains(value))
                {
                    closeOverlayRequested += value;
                }
            }
            remove
            {
                closeOverlayRequested -= value;
            }
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Checks if the cancel command can be invoked.
        /// </summary>
        /// <returns>True if the command can be invoked.</returns>
        protected virtual bool CanCancelCommandExecute()
        {
            return true;
        }

        /// <summary>
        /// Checks if the no command can be invoked.
        /// </summary>
        /// <returns>True if the command can be invoked.</returns>
        protected virtual bool CanNoCommandExecute()
        {
            return true;
        }
        /// <summary>
        /// Checks if the ok command can be invoked.
        /// </summary>
        /// <returns>True if the command can be invoked.</returns>
        protected virtual bool CanOkCommandExecute()
        {
            return true;
        }

        /// <summary>
        /// Checks if the yes command can be invoked.
        /// </summary>
        /// <returns>True if the command can be invoked.</returns>
        protected virtual bool CanYesCommandExecute()
        {
            return true;
        }
        /// <summary>
        ///     Invoked when the cancel command is invoked.
        /// </summary>
        protected virtual void CancelCommandExecute()
        {
            // The result is set before the close request is raised, so close handlers can read it.
            DialogResult = DialogResult.Cancel;
            OnCloseOverlayRequested();
        }

        /// <summary>
        ///     Invoked when the no command is invoked.
        /// </summary>
        protected virtual void NoCommandExecute()
        {
            DialogResult = DialogResult.No;
            OnCloseOverlayRequested();
        }

        /// <summary>
        ///     Invoked when the ok command is invoked.
        /// </summary>
        protected virtual void OkCommandExecute()
        {
            DialogResult = DialogResult.Ok;
            OnCloseOverlayRequested();
        }

        /// <summary>
        ///     Invoked when the yes command is invoked.
        /// </summary>
        protected virtual void YesCommandExecute()
        {
            DialogResult = DialogResult.Yes;
            OnCloseOverlayRequested();
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool disposingManaged)
        {
            // The cached commands are dropped here but not disposed; any that were created stay in
            // the RelayCommandManager list until Unregister is called with this view model.
            cancelCommand = null;
            okCommand = null;
            yesCommand = null;
            noCommand = null;
            content = null;
            // Unregister all the event handlers in the invocation list.
            if (closeOverlayRequested != null)
            {
                // GetInvocationList returns a copy, so it is safe to remove handlers while looping
                // over it.
                foreach (Delegate dlg in closeOverlayRequested.GetInvocationList())
                {
                    CloseOverlayRequested -= (EventHandler)dlg;
                }
            }
            base.Dispose(disposingManaged);
        }

        /// <summary>
        ///     Raises the CloseOverlayRequested event.
        /// </summary>
        protected void OnCloseOverlayRequested()
        {
            // Handlers receive this view model as the sender, not Content.
            if (closeOverlayRequested != null) { closeOverlayRequested(this, System.EventArgs.Empty); }
        }

        #endregion Methods
    }
}
