using System.Collections.Generic;
using System.ServiceModel;

namespace Talsara.Services.MSMQ
{
    public class MsmqClientBase<T>
    {
        private static readonly Dictionary<string, ChannelFactory<T>> _channelFactory = new Dictionary<string, ChannelFactory<T>>();

        public static ServiceChannel<T> GetChannel(string hostName)
        {
            var endpointAddress = string.Format("net.msmq://{0}/private/{1}", hostName, typeof(T).Name);
            ChannelFactory<T> channelFactory;
            if (!_channelFactory.TryGetValue(hostName, out channelFactory))
            {
                var binding = new NetMsmqBinding(NetMsmqSecurityMode.None);
                channelFactory = new ChannelFactory<T>(binding, new EndpointAddress(endpointAddress));
                channelFactory.Open();

                _channelFactory.Add(hostName, channelFactory);
            }

            if (channelFactory.State == CommunicationState.Faulted || channelFactory.State == CommunicationState.Closing || channelFactory.State == CommunicationState.Closed)
            {
                Close(hostName);
                return GetChannel(hostName);
            }

            return new ServiceChannel<T>(endpointAddress, channelFactory.CreateChannel());
        }

        public static ServiceChannel<T> GetChannel(string hostName, string queueName, string configurationName)
        {
            var endpointAddress = string.Format("net.msmq://{0}/{1}", hostName, queueName);
            ChannelFactory<T> channelFactory;
            if (!_channelFactory.TryGetValue(hostName, out channelFactory))
            {
                var binding = new NetMsmqBinding(configurationName);
                channelFactory = new ChannelFactory<T>(binding, new EndpointAddress(endpointAddress));
                channelFactory.Open();

                _channelFactory.Add(hostName, channelFactory);
            }

            if (channelFactory.State == CommunicationState.Faulted || channelFactory.State == CommunicationState.Closing || channelFactory.State == CommunicationState.Closed)
            {
                Close(hostName);
                return GetChannel(hostName, queueName, configurationName);
            }

            return new ServiceChannel<T>(endpointAddress, channelFactory.CreateChannel());
        }

        public static void Close(string hostName)
        {
            ChannelFactory<T> channelFactory;
            if (_channelFactory.TryGetValue(hostName, out channelFactory))
            {
                channelFactory.Close();
                _channelFactory.Remove(hostName);
            }
        }
    }
}
