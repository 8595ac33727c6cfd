/*
 * Hands out WCF channels to MSMQ queues for contract T. One opened ChannelFactory<T> is cached per
 * key in a static dictionary, and every access is serialized by one lock. Because the fields are
 * static in a generic class, each T has its own cache. The first GetChannel targets a private
 * queue named after T on the given host, uses an unsecured binding and is keyed by host name. The
 * second targets an explicit queue with a named binding configuration and is keyed by
 * "host|queue|configuration". A cached factory that is faulted, closing or closed is discarded and
 * rebuilt. Close drops every factory for a host under either kind of key.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace Talsara.Services.MSMQ
{
    public class MsmqClientBase<T>
    {
        private static readonly Dictionary<string, ChannelFactory<T>> _channelFactory = new Dictionary<string, ChannelFactory<T>>();
        private static readonly object _sync = new object();

        public static ServiceChannel<T> GetChannel(string hostName)
        {
            lock (_sync)
            {
                var endpointAddress = string.Format("net.msmq://{0}/private/{1}", hostName, typeof(T).Name);
                ChannelFactory<T> channelFactory;
                // This overload is keyed by host name alone.
                if (!_channelFactory.TryGetValue(hostName, out channelFactory))
                {
                    var binding = new NetMsmqBinding(NetMsmqSecurityMode.None);
                    channelFactory = new ChannelFactory<T>(binding, new EndpointAddress(endpointAddress));
                    channelFactory.Open();

                    _channelFactory.Add(hostName, channelFactory);
                }

                // A factory that has gone bad is never reused; the cached entry is removed and
                // replaced.
                if (channelFactory.State == CommunicationState.Faulted || channelFactory.State == CommunicationState.Closing || channelFactory.State == CommunicationState.Closed)
                {
                    CloseFactory(hostName);
                    // The recursive call finds no entry and builds a new factory. The lock can be
                    // taken again by the same thread, so this does not deadlock.
                    return GetChannel(hostName);
                }

                // Each call creates a new channel from the shared factory.
                return new ServiceChannel<T>(endpointAddress, channelFactory.CreateChannel());
            }
        }

        public static ServiceChannel<T> GetChannel(string hostName, string queueName, string configurationName)
        {
            lock (_sync)
            {
                var endpointAddress = string.Format("net.msmq://{0}/{1}", hostName, queueName);
                // The combined key, for example "srv1|orders|cfg", keeps factories for different
                // queues or configurations on one host apart.
                var key = hostName + "|" + queueName + "|" + configurationName;
                ChannelFactory<T> channelFactory;
                if (!_channelFactory.TryGetValue(key, out channelFactory))
                {
                    // The binding settings come from the binding configuration with this name in
                    // the application configuration.
                    var binding = new NetMsmqBinding(configurationName);
                    channelFactory = new ChannelFactory<T>(binding, new EndpointAddress(endpointAddress));
                    channelFactory.Open();

                    _channelFactory.Add(key, channelFactory);
                }

                if (channelFactory.State == CommunicationState.Faulted || channelFactory.State == CommunicationState.Closing || channelFactory.State == CommunicationState.Closed)
                {
                    CloseFactory(key);
                    return GetChannel(hostName, queueName, configurationName);
                }

                return new ServiceChannel<T>(endpointAddress, channelFactory.CreateChannel());
            }
        }

        public static void Close(string hostName)
        {
            lock (_sync)
            {
                var keys = new List<string>();
                foreach (var key in _channelFactory.Keys)
                {
                    // Matches both key forms for the host: exactly "srv1" and anything starting
                    // with "srv1|".
                    if (key == hostName || key.StartsWith(hostName + "|"))
                    {
                        keys.Add(key);
                    }
                }

                // Keys are collected first because removing entries while enumerating the
                // dictionary's keys would throw.
                foreach (var key in keys)
                {
                    CloseFactory(key);
                }
            }
        }

        /// <summary>
        /// Callers must already hold _sync. The entry is removed before closing, so it is gone even
        /// if Close throws.
        /// </summary>
        private static void CloseFactory(string key)
        {
            ChannelFactory<T> channelFactory;
            if (_channelFactory.TryGetValue(key, out channelFactory))
            {
                _channelFactory.Remove(key);
                if (channelFactory.State == CommunicationState.Faulted)
                {
                    // A faulted factory is aborted, because Close on a faulted communication
                    // object throws.
                    channelFactory.Abort();
                }
                else
                {
                    channelFactory.Close();
                }
            }
        }
    }
}
