// Stand-in for Enterprise Library Semantic Logging's ObservableEventListener: an EventListener whose events can be subscribed to.
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// Each written event becomes one EventEntry, which goes to a snapshot of the subscribers taken
    /// under the lock. Dispose completes and drops every subscriber, and disposing a subscription
    /// removes it only once.
    /// </summary>
    public class ObservableEventListener : EventListener, IObservable<EventEntry>
    {
        private readonly List<IObserver<EventEntry>> observers = new List<IObserver<EventEntry>>();

        public IDisposable Subscribe(IObserver<EventEntry> observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }
            return new Unsubscriber(() =>
            {
                lock (observers)
                {
                    observers.Remove(observer);
                }
            });
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            EventEntry entry = EventEntry.Create(eventData);
            IObserver<EventEntry>[] current;
            lock (observers)
            {
                current = observers.ToArray();
            }
            foreach (var observer in current)
            {
                observer.OnNext(entry);
            }
        }

        public override void Dispose()
        {
            IObserver<EventEntry>[] current;
            lock (observers)
            {
                current = observers.ToArray();
                observers.Clear();
            }
            foreach (var observer in current)
            {
                observer.OnCompleted();
            }
            base.Dispose();
        }

        private sealed class Unsubscriber : IDisposable
        {
            private Action unsubscribe;

            public Unsubscriber(Action unsubscribe)
            {
                this.unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                var action = unsubscribe;
                unsubscribe = null;
                if (action != null)
                {
                    action();
                }
            }
        }
    }
}
