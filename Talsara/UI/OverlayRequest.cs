/*
 * Ties one overlay dialog view model to a one-shot signal, so a caller can wait until that dialog
 * asks to close. The constructor subscribes to CloseOverlayRequested, and the handler unsubscribes
 * and then sets the signal. WaitForDialogToClose waits on a background task. When the wait ends,
 * by a close or by the timeout, it disposes the request, so each request can be awaited only once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talsara.UI
{
    public class OverlayRequest
        : IDisposable
    {
        public OverlayRequest(OverlayDialogViewModel viewModel)
        {
            this.ViewModel = viewModel;
            this.signal = new ManualResetEventSlim();

            // A null view model throws NullReferenceException here.
            this.ViewModel.CloseOverlayRequested += HandleDialogClosed;
        }

        ~OverlayRequest()
        {
            // The finalizer path only marks the request disposed and leaves the signal alone.
            this.Dispose(false);
        }

        public OverlayDialogViewModel ViewModel
        {
            get; private set;
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        internal Task WaitForDialogToClose(TimeSpan? timeOut = null)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Dieser OverlayRequest wurde bereits disposed!");
            }

            return Task.Factory.StartNew(delegate
            {
                // Waits one minute when no timeout is given. If the dialog has already closed, the
                // event is already set and Wait returns at once. The boolean result is ignored, so
                // a timeout and a real close both lead to Dispose.
                signal.Wait(timeOut ?? System.TimeSpan.FromMinutes(1));
                Dispose();
            });
        }

        private void Dispose(bool disposeManaged)
        {
            if (disposed)
            {
                return;
            }

            if (disposeManaged)
            {
                this.signal.Dispose();
            }

            this.disposed = true;
        }

        private void HandleDialogClosed(object sender, System.EventArgs args)
        {
            OverlayDialogViewModel dialogVM = (OverlayDialogViewModel) sender;

            // If the timeout came first, the request is already disposed and the signal is not
            // set, but the handler still detaches here.
            dialogVM.CloseOverlayRequested -= HandleDialogClosed;
            if (this.signal != null && !this.disposed)
            {
                this.signal.Set();
            }
        }

        #region Private Fields

        private readonly ManualResetEventSlim signal;
        private bool disposed;

        #endregion Private Fields
    }
}
