// Stand-in for Enterprise Library Semantic Logging's SinkSubscription: a sink and its subscription to an event stream.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public class SinkSubscription<TSink> : IDisposable
    {
        public SinkSubscription(IDisposable subscription, TSink sink)
        {
            Subscription = subscription;
            Sink = sink;
        }

        public IDisposable Subscription { get; private set; }

        public TSink Sink { get; private set; }

        public void Dispose()
        {
            Subscription.Dispose();
            var disposable = Sink as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
