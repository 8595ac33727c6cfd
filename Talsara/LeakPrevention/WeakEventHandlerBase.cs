/*
 * Holds a target only through a WeakReference so ShouldBeDisposed can report once it is collected;
 * Dispose, whether called directly or from the finalizer, marks the object disposed once.
 */
using System;

namespace Talsara.LeakPrevention
{
    public abstract class WeakEventHandlerBase : IWeakObject, IDisposable
    {
        /// <summary>
        /// Subclasses must assign this before ShouldBeDisposed is read, or reading Target throws.
        /// </summary>
        protected WeakReference TargetRef;

        ~WeakEventHandlerBase()
        {
            Dispose(false);
        }

        #region IWeakObject Members

        public bool Disposed { get; private set; }

        public bool ShouldBeDisposed { get { return TargetRef.Target == null; } }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool managed)
        {
            // Later calls return here unchanged, such as the finalizer running after an explicit
            // Dispose.
            if (Disposed)
            {
                return;
            }

            Disposed = true;
        }

        #endregion
    }
}
