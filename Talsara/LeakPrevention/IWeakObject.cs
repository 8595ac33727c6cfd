using System;

namespace Talsara.LeakPrevention
{
    /// <summary>
    /// Contract polled by SupportingGarbageCollector, which calls Dispose once ShouldBeDisposed is
    /// true and then forgets the object.
    /// A disposable object that reports through ShouldBeDisposed when disposal is due.
    /// </summary>
    public interface IWeakObject : IDisposable
    {
        bool ShouldBeDisposed { get; }
    }
}
