using Talsara.UI.Commands;
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows.Threading;

namespace Talsara.Wpf
{
    /// <summary>
    /// Base class for WPF viewmodels
    /// </summary>
    public abstract class ViewModelBase : Talsara.UI.PortableViewModel
    {
        #region Costructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelBase"/> class.
        /// </summary>
        protected ViewModelBase() 
            : base()
        {
            // Captures the dispatcher of the constructing thread. A view model built off the UI
            // thread gets that thread's dispatcher instead.
            Dispatcher = Dispatcher.CurrentDispatcher;
            // Every view model starts with this placeholder title until a subclass sets its own.
            SetAndRaisePropertyChanged("No title set!", () => Title);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The current UI dispatcher
        /// </summary>
        protected Dispatcher Dispatcher { get; private set; }
        
        #endregion

        #region Methods

        public virtual void Loaded() { }
        public virtual void Unloaded()
        {
            // Unloading and disposing both call Unregister, so it can run twice for one instance.
            RelayCommandManager.Unregister(this);
        }

        /// <summary>
        /// Return a <see cref="string"/> representation of the object.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}['{1}']", base.ToString(), base.Title);
        }

        /// <summary>
        /// Helper method to execute action while UI is disabled
        /// </summary>
        protected virtual void RunWhileBlockingUI(Action action, bool debugOnly = false)
        {
            // Enabled is restored in the finally block even if the action or Trace.Fail throws.
            Enabled = false;
            try
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // With debugOnly the exception is dropped silently. Either way it is not
                    // rethrown to the caller.
                    if (!debugOnly)
                        Trace.Fail(ex.Message);
                }
            }
            finally
            {
                Enabled = true;
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposeManaged)
        {
            // Repeated Dispose calls return here without unregistering again.
            if (Disposed)
                return;

            if (disposeManaged)
            {
                RelayCommandManager.Unregister(this);

            }

            base.Dispose(disposeManaged);
        }

        #endregion
    }
}
