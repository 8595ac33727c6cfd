/*
 * Wraps an instance event handler so that the event source holds only the wrapper, never the
 * handler's target. The target is kept in a weak reference, and the method is rebuilt as an open
 * delegate that takes the target as its first argument. Callers attach Handler to the event. On
 * each raise, Invoke resolves the target; once the target has been collected, the wrapper disposes
 * itself and hands Handler to the unregister callback so the caller can detach it. One class
 * serves EventHandler and the other serves EventHandler<TArgs>.
 */
using System;

namespace Talsara.LeakPrevention
{
    public delegate void UnregisterCallback(EventHandler eventHandler);
    public delegate void UnregisterCallback<TArgs>(EventHandler<TArgs> eventHandler);
    public class WeakEventHandler<TTarget> : WeakEventHandlerBase, IWeakEventHandler where TTarget : class
    {
        private OpenEventHandler openHandler;
        private UnregisterCallback unregister;

        public WeakEventHandler(EventHandler eventHandler, UnregisterCallback unregister)
        {
            TargetRef = new WeakReference(eventHandler.Target);
            // A null first argument binds no instance, so the delegate can later be called on
            // whatever object the weak reference still yields; the handler's method must be an
            // instance method callable on TTarget.
            openHandler = (OpenEventHandler)Delegate.CreateDelegate(typeof(OpenEventHandler), null, eventHandler.Method);
            Handler = Invoke;
            this.unregister = unregister;

            SupportingGarbageCollector.Register(this);
        }

        public EventHandler Handler { get; private set; }

        public void Invoke(object sender, System.EventArgs e)
        {
            var @ref = (TTarget)TargetRef.Target;
            if (@ref != null)
            {
                openHandler.Invoke(@ref, sender, e);
            }
            else
            {
                // Once the target is gone there is nothing left to call, so this raise is dropped
                // and the wrapper detaches itself.
                Dispose();
            }
        }

        /// <summary>
        /// Handler goes to unregister before it is cleared, because removing a handler from an
        /// event needs the same delegate instance that was added. Nulling unregister keeps the
        /// callback from running twice.
        /// </summary>
        protected override void Dispose(bool managed)
        {
            if (Disposed)
            {
                return;
            }
            if (unregister != null)
            {
                unregister(Handler);
                unregister = null;
            }
            Handler = null;
            openHandler = null;
            base.Dispose(managed);
        }

        private delegate void OpenEventHandler(TTarget @this, object sender, System.EventArgs e);
    }

    public class WeakEventHandler<TTarget, TArgs> : WeakEventHandlerBase, IWeakEventHandler<TArgs> where TTarget : class
    {
        private OpenEventHandler openHandler;
        private UnregisterCallback<TArgs> unregister;

        public WeakEventHandler(EventHandler<TArgs> eventHandler, UnregisterCallback<TArgs> unregister)
        {
            TargetRef = new WeakReference(eventHandler.Target);
            openHandler = (OpenEventHandler)Delegate.CreateDelegate(typeof(OpenEventHandler), null, eventHandler.Method);
            Handler = Invoke;
            this.unregister = unregister;

            SupportingGarbageCollector.Register(this);
        }

        public EventHandler<TArgs> Handler { get; private set; }

        public void Invoke(object sender, TArgs e)
        {
            var @ref = (TTarget)TargetRef.Target;
            if (@ref != null)
            {
                openHandler.Invoke(@ref, sender, e);
            }
            else
            {
                Dispose();
            }
        }

        /// <summary>
        /// Lets the wrapper be added straight to an EventHandler&lt;TArgs&gt; event; after disposal
        /// this yields null.
        /// </summary>
        public static implicit operator EventHandler<TArgs>(WeakEventHandler<TTarget, TArgs> weh)
        {
            return weh.Handler;
        }

        protected override void Dispose(bool managed)
        {
            if (Disposed)
            {
                return;
            }
            if (unregister != null)
            {
                unregister(Handler);
                unregister = null;
            }
            Handler = null;
            openHandler = null;
            base.Dispose(managed);
        }

        private delegate void OpenEventHandler(TTarget @this, object sender, TArgs e);
    }
}
