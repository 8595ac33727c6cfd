using System.Threading;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// Runs continuations one at a time, as the program's UI thread does: the page's dialog
    /// bookkeeping is not meant to be touched by two threads at once.
    /// </summary>
    internal sealed class SerialSynchronizationContext : SynchronizationContext
    {
        internal static readonly object Gate = new object();

        public override void Post(SendOrPostCallback d, object state)
        {
            ThreadPool.QueueUserWorkItem(_ => Send(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            lock (Gate)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                try
                {
                    d(state);
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
