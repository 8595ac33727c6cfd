using System;
using System.Diagnostics;

namespace Talsara.Services
{
    /// <summary>
    /// Base of the MSMQ, net.tcp and duplex services: disposal pattern and the hooks the services
    /// report to. Override the hooks to log elsewhere; by default they write to the trace.
    /// </summary>
    public abstract class ServiceBase : IDisposable
    {
        protected bool Disposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Disposed = true;
        }

        protected virtual void OnServiceinitializationFailed(string serviceName, Exception exception)
        {
            Trace.TraceError("Service {0} failed to initialize: {1}", serviceName, exception);
        }

        /// <param name="exception">May be null.</param>
        protected virtual void OnServiceFault(string message, Exception exception)
        {
            Trace.TraceError("{0} {1}", message, exception);
        }

        protected virtual void OnServiceStateInfo(string message)
        {
            Trace.TraceInformation(message);
        }
    }
}
