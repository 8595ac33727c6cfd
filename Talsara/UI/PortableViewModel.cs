/*
 * Base for view models that reach their view only through events: close, confirmation, warning,
 * error and overlay-dialog requests. Each event keeps a private delegate field. Its add accessor
 * ignores a handler that is already subscribed, so adding the same handler twice still calls it
 * once. The protected On methods build the arguments and raise the events, and the confirmation
 * and warning helpers return those arguments so the caller can inspect them afterwards.
 * OnDialogRequested wraps a dialog view model in an OverlayRequest and awaits its closing, while
 * Dispose unregisters from RelayCommandManager and drops every handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Talsara.UI.Commands;
using Talsara.UI.Events;

namespace Talsara.UI
{
    public abstract class PortableViewModel
        : ObservableObjectExtended
    {
        /// <summary>
        /// Holds the requests OnDialogRequested is awaiting. Each entry is added before the event
        /// is raised and removed once its wait ends.
        /// </summary>
        private readonly List<OverlayRequest> dialogs = new List<OverlayRequest>();

        protected PortableViewModel()
        { }

        ~PortableViewModel()
        {
            // The finalizer path skips managed cleanup but still runs the unsubscribe step in
            // Dispose.
            Dispose(false);
        }

        public event EventHandler CloseRequested
        {
            add
            {
                // Contains compares delegates by target and method, so the same method on the same
                // object is added only once. The other four events use the same guard.
                if (closeRequested == null || !closeRequested.GetInvocationList().Contains(value))
                {
                    closeRequested += value;
                }
            }

            // Removal has no guard; removing a handler that was never added leaves the list
            // unchanged.
            remove { closeRequested -= value; }
        }

        public event EventHandler<ConfirmationEventArgs> ConfirmationRequested
        {
            add
            {
                if (confirmationRequested == null || !confirmationRequested.GetInvocationList().Contains(value))
                {
                    confirmationRequested += value;
                }
            }

            remove { confirmationRequested -= value; }
        }

        public event EventHandler<OverlayRequestEventArgs> DialogRequested
        {
            add
            {
                if (dialogRequested == null || !dialogRequested.GetInvocationList().Contains(value))
                {
                    dialogRequested += value;
                }
            }

            remove { dialogRequested -= value; }
        }

        public event EventHandler<MessageEventArgs> ErrorOccurred
        {
            add
            {
                if (errorOccurred == null || !errorOccurred.GetInvocationList().Contains(value))
                {
                    errorOccurred += value;
                }
            }

            remove { errorOccurred -= value; }
        }

        public event EventHandler<ConfirmationEventArgs> WarningRequested
        {
            add
            {
                if (warningRequested == null || !warningRequested.GetInvocationList().Contains(value))
                {
                    warningRequested += value;
                }
            }

            remove { warningRequested -= value; }
        }

        public string Title
        {
            // Stored and change-notified through the base class helpers, with no field in this
            // class.
            get { return Get<string>(); }
            set { SetAndRaisePropertyChanged(value, () => Title); }
        }

        public override string ToString()
        {
            // For example, a Title of Settings gives the base text followed by ['Settings'], and a
            // null Title gives [''].
            return string.Format("{0}['{1}']", base.ToString(), Title);
        }

        protected override void Dispose(bool disposeManaged)
        {
            // A second call returns here, so unregistering and unsubscribing happen only once.
            if (Disposed)
            {
                return;
            }

            if (disposeManaged)
            {
                // Runs only on an explicit Dispose, not from the finalizer.
                RelayCommandManager.Unregister(this);
            }

            // Runs on both paths, so even a finalized view model releases its handler delegates.
            UnsubscribeEvents();

            base.Dispose(disposeManaged);
        }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Close", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Justification")]
        protected void OnCloseRequested()
        {
            // With no subscribers, the request is silently ignored.
            if (closeRequested != null)
            {
                closeRequested(this, System.EventArgs.Empty);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Justification")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        protected ConfirmationEventArgs OnConfirmationRequested(
            string confirmationMessage,
            Action<object> onConfirmed)
        {
            // The arguments are created even with no subscribers, so callers always get a non-null
            // result to inspect.
            var confirmationArgs = new ConfirmationEventArgs(confirmationMessage, onConfirmed);
            if (confirmationRequested != null)
            {
                confirmationRequested(this, confirmationArgs);
            }

            return confirmationArgs;
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Justification")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        protected ConfirmationEventArgs OnConfirmationRequested(
            string confirmationMessage,
            Action onConfirmed = null)
        {
            // Same as the overload above, but with a parameterless callback that defaults to null.
            var confirmationArgs = new ConfirmationEventArgs(confirmationMessage, onConfirmed);
            if (confirmationRequested != null)
            {
                confirmationRequested(this, confirmationArgs);
            }

            return confirmationArgs;
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Justification")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        protected async Task OnDialogRequested(OverlayDialogViewModel viewModel, TimeSpan? timeOut = null)
        {
            // With no DialogRequested subscriber, no request is created, nothing is shown, and the
            // returned task completes at once.
            if (this.dialogRequested != null)
            {
                var overlayRequest = new OverlayRequest(viewModel);

                // Tracked before the event is raised, so a handler that reacts at once already
                // finds the request in the list.
                this.dialogs.Add(overlayRequest);

                if (dialogRequested != null)
                {
                    dialogRequested(this, new OverlayRequestEventArgs(overlayRequest));
                }

                // Warte, bis der Request wieder weggeräumt wird
                await overlayRequest.WaitForDialogToClose(timeOut);

                // Reached after the dialog asked to close or the timeout passed. The
                // OverlayRequest has already disposed itself, so it is only dropped from the list.
                this.dialogs.Remove(overlayRequest);
            }
        }

        /// <summary>
        /// Re-raises arguments from another view model with this one as sender. It creates no
        /// request and does not wait, so only the original raiser awaits the close.
        /// </summary>
        protected void PropagateDialogRequested(OverlayRequestEventArgs overlayRequest)
        {
            if (dialogRequested != null)
            {
                dialogRequested(this, overlayRequest);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        protected void OnErrorOccurred(string errorMessage, Exception exception = null)
        {
            // The exception defaults to null, so handlers may receive a message without one.
            if (errorOccurred != null)
            {
                errorOccurred(this, new MessageEventArgs(errorMessage, exception));
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Justification")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        protected ConfirmationEventArgs OnWarningRequested(
            string warning,
            Action<object> onAcknowledged)
        {
            // Warnings reuse ConfirmationEventArgs, passing the acknowledge callback where
            // confirmations pass theirs.
            var confirmationArgs = new ConfirmationEventArgs(warning, onAcknowledged);
            if (warningRequested != null)
            {
                warningRequested(this, confirmationArgs);
            }

            return confirmationArgs;
        }

        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Justification")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "The name helps clarify the ViewModel-to-View interaction semantics")]
        protected ConfirmationEventArgs OnWarningRequested(
            string warning,
            Action onAcknowledged = null)
        {
            var confirmationArgs = new ConfirmationEventArgs(warning, onAcknowledged);
            if (warningRequested != null)
            {
                warningRequested(this, confirmationArgs);
            }

            return confirmationArgs;
        }

        protected void FireConfirmationRequested(object sender, ConfirmationEventArgs args)
        {
            // Unlike OnConfirmationRequested, this passes the caller's sender and arguments
            // unchanged, so handlers see the original source.
            if (confirmationRequested != null)
            {
                confirmationRequested(sender, args);
            }
        }

        private void UnsubscribeEvents()
        {
            if (closeRequested != null)
            {
                // GetInvocationList returns an array copy, so removing from the field inside the
                // loop is allowed. When the loop ends, the field is null.
                foreach (var @delegate in closeRequested.GetInvocationList())
                {
                    closeRequested -= (EventHandler) @delegate;
                }
            }

            if (confirmationRequested != null)
            {
                foreach (var @delegate in confirmationRequested.GetInvocationList())
                {
                    confirmationRequested -= (EventHandler<ConfirmationEventArgs>) @delegate;
                }
            }

            if (dialogRequested != null)
            {
                foreach (var @delegate in dialogRequested.GetInvocationList())
                {
                    dialogRequested -= (EventHandler<OverlayRequestEventArgs>) @delegate;
                }
            }

            if (errorOccurred != null)
            {
                foreach (var @delegate in errorOccurred.GetInvocationList())
                {
                    errorOccurred -= (EventHandler<MessageEventArgs>) @delegate;
                }
            }

            if (warningRequested != null)
            {
                foreach (var @delegate in warningRequested.GetInvocationList())
                {
                    warningRequested -= (EventHandler<ConfirmationEventArgs>) @delegate;
                }
            }
        }

        #region Private Fields

        /// <summary>
        /// Backing delegates for the five events. Only the accessors above and UnsubscribeEvents
        /// change them.
        /// </summary>
        private EventHandler closeRequested;
        private EventHandler<ConfirmationEventArgs> confirmationRequested;
        private EventHandler<OverlayRequestEventArgs> dialogRequested;
        private EventHandler<MessageEventArgs> errorOccurred;
        private EventHandler<ConfirmationEventArgs> warningRequested;

        #endregion Private Fields
    }
}
