using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Talsara.Services.NetTcp
{
	public class NetTcpClientBase<T>
	{
		/// <summary>
		/// Because the class is generic, each closed type T gets its own static dictionary. It is
		/// keyed by host name and guarded by locking the dictionary itself.
		/// </summary>
		private static readonly Dictionary<string, ChannelFactory<T>> _channelFactory =
			new Dictionary<string, ChannelFactory<T>>();

		[SuppressMessage(
			"Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope",
			Justification = "Channel is disposed by outside programm, pooled by .Net.")]
		public static ServiceChannel<T> GetChannel(string hostName)
		{
			string endPointAddress = string.Format("net.tcp://{0}/{1}", hostName, typeof(T).Name);
			ChannelFactory<T> channelFactory;
			lock (_channelFactory)
			{
				if (!_channelFactory.TryGetValue(hostName, out channelFactory))
				{
					var netTcpBinding = new NetTcpBinding(SecurityMode.None)
					                    {
						                    CloseTimeout = new TimeSpan(0, 10, 0),
						                    OpenTimeout = new TimeSpan(0, 10, 0),
						                    ReceiveTimeout = new TimeSpan(0, 10, 0),
						                    SendTimeout = new TimeSpan(0, 10, 0),
						                    TransferMode = TransferMode.Buffered,
						                    MaxBufferSize = 11219183,
						                    MaxReceivedMessageSize = 11219183,
						                    ReaderQuotas = {MaxArrayLength = 11219183, MaxStringContentLength = 11219183}
					                    };
					channelFactory = new ChannelFactory<T>(
						netTcpBinding,
						new EndpointAddress(endPointAddress));
					// Raises the serializer's object-graph item limit on every operation, so large
					// replies do not fail to deserialize.
					foreach (var operation in channelFactory.Endpoint.Contract.Operations)
					{
						var dataContractBehavior =
							operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
						if (dataContractBehavior != null)
						{
							dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
						}
					}

					channelFactory.Open();
					// The factory is cached only after Open succeeds. If Open throws, nothing is
					// stored and the next call for that host tries again.
					_channelFactory.Add(hostName, channelFactory);
				}
			}

			// Channel creation runs outside the lock, using the factory held in the local
			// variable.
			return new ServiceChannel<T>(endPointAddress, channelFactory.CreateChannel());
		}

		public static void Close(string hostName)
		{
			ChannelFactory<T> channelFactory;
			lock (_channelFactory)
			{
				if (_channelFactory.TryGetValue(hostName, out channelFactory))
				{
					// The entry is removed before shutdown, so the host is uncached even if Close
					// throws.
					_channelFactory.Remove(hostName);
					// Calling Close on a faulted communication object throws, so a faulted factory
					// is aborted instead.
					if (channelFactory.State == CommunicationState.Faulted)
					{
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
}
