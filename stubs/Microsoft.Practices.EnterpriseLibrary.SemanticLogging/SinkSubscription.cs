// Stand-in for Enterprise Library Semantic Logging's SinkSubscription: a sink and its subscription to an event stream.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public class SinkSubscription<TSink> : IDisposable
    {
        private readonly IDisposable subscription;
        private readonly TSink sink;

        public SinkSubscription(IDisposable subscription, TSink sink)
        {
            this.subscription = subscription;
            this.sink = sink;
        }

        public void Dispose()
        {
            subscription.Dispose();
            var disposable = sink as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
