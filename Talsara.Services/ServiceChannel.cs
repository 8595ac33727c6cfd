using System;
using System.ServiceModel;

namespace Talsara.Services
{
    /// <summary>
    /// Wraps a channel for a using block. A channel created for a client (endpoint given) is closed,
    /// or aborted when it cannot close, on Dispose; a callback channel handed over without an
    /// endpoint belongs to its connection and is left open.
    /// </summary>
    public sealed class ServiceChannel<T> : IDisposable
    {
        private readonly bool ownsChannel;

        public ServiceChannel(string endpoint, T service)
        {
            Service = service;
            ownsChannel = true;
        }

        public ServiceChannel(T service)
        {
            Service = service;
        }

        public T Service { get; private set; }

        public void Dispose()
        {
            var channel = Service as ICommunicationObject;
            if (!ownsChannel || channel == null)
            {
                return;
            }

            try
            {
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
            catch (CommunicationException)
            {
                channel.Abort();
            }
            catch (TimeoutException)
            {
                channel.Abort();
            }
        }
    }
}
