using System;

namespace Talsara.LeakPrevention
{
    /// <summary>
    /// A disposable object that reports through ShouldBeDisposed when disposal is due.
    /// </summary>
    public interface IWeakObject : IDisposable
    {
        bool ShouldBeDisposed { get; }
    }
}
