/*
 * Runs an action on a given SynchronizationContext, either waiting for it or only queuing it. Both
 * public methods go through SendOrPost, which calls the action directly when the caller is already
 * on that context and otherwise wraps it in a SendOrPostCallback.
 */
using System;
using System.Threading;

namespace Talsara.UI
{
    /// <summary>
    /// This class provides utility methods for PCL targeted applications that target multiple frameworks.
    /// </summary>
    public static class PortableUiTools
    {
        public static void InvokeIfRequired(SynchronizationContext context, Action action)
        {
            SendOrPost(context, action, false);
        }

        public static void InvokeAsyncIfRequired(SynchronizationContext context, Action action)
        {
            SendOrPost(context, action, true);
        }

        private static void CallbackWrapper(object state)
        {
            var action = (Action)state;
            action();
        }

        private static void SendOrPost(SynchronizationContext context, Action action, bool async)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // A null action is ignored without error, while a null context throws.
            if (action == null) { return; }
            // On the same context the action runs inline and synchronously, even for the async
            // variant.
            if (SynchronizationContext.Current == context)
            {
                action();
            }
            else
            {
                var callback = new SendOrPostCallback(CallbackWrapper);
                if (async)
                {
                    // Post queues the callback and returns at once; Send below blocks until it has
                    // run.
                    context.Post(callback, action);
                }
                else
                {
                    context.Send(callback, action);
                }
            }
        }
    }
}
