/*
 * Exposes the delegate to subscribe for a weak handler, either plain or with typed arguments.
 */
using System;

namespace Talsara.LeakPrevention
{
    public interface IWeakEventHandler
    {
        EventHandler Handler { get; }
    }

    public interface IWeakEventHandler<TArgs>
    {
        EventHandler<TArgs> Handler { get; }
    }
}
