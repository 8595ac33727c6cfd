using System;

namespace Talsara.LeakPrevention
{
    public static class EventHandlerUtils
    {
        /// <summary>
        /// Wraps an instance handler in a WeakEventHandler of its declaring type and returns the
        /// delegate to subscribe; unregister removes that delegate once the target is collected.
        /// </summary>
        public static EventHandler<TArgs> MakeWeak<TArgs>(EventHandler<TArgs> eventHandler, UnregisterCallback<TArgs> unregister)
        {
            var weakType = typeof(WeakEventHandler<,>).MakeGenericType(eventHandler.Method.DeclaringType, typeof(TArgs));
            var weakHandler = (IWeakEventHandler<TArgs>)Activator.CreateInstance(weakType, eventHandler, unregister);
            return weakHandler.Handler;
        }
    }
}
