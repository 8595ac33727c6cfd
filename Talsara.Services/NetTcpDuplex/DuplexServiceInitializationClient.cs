/*
 * Duplex WCF client for the initialization contract; callbacks arrive on the supplied
 * InstanceContext. The endpoint is built from the host of the client URL and the callback
 * interface name. The binding has no security, 10-minute timeouts, an ordered reliable session and
 * port sharing as requested. Connect and Disconnect each create a new channel and forward the
 * call, and the Async variants run those calls on tasks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Talsara.Services.NetTcpDuplex
{
	internal class DuplexServiceInitializationClient<TInitialization> : DuplexClientBase<TInitialization>,
																		IDuplexInitializationServiceBase
		where TInitialization : class, IDuplexInitializationServiceBase
	{
		[SuppressMessage(
			"Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope",
			Justification = "Object disposal is managed.")]
		public DuplexServiceInitializationClient(
			InstanceContext callbackInstance,
			string clientUrl,
			Type callbackInterfaceType,
			bool usePortSharing)
			: base(
				callbackInstance,
				GetBinding(usePortSharing),
				new EndpointAddress(GetEndpointAddress(clientUrl, callbackInterfaceType)))
		{
		}

		/// <summary>
		/// Each get builds a new binding object, so changes made by GetBinding never carry over to
		/// other instances.
		/// </summary>
		private static NetTcpBinding Binding
		{
			get
			{
				return new NetTcpBinding(SecurityMode.None)
				{
					CloseTimeout = new TimeSpan(0, 10, 0),
					OpenTimeout = new TimeSpan(0, 10, 0),
					ReceiveTimeout = new TimeSpan(0, 10, 0),
					SendTimeout = new TimeSpan(0, 10, 0),
					PortSharingEnabled = true,
					ReliableSession = new OptionalReliableSession
					{
						Ordered = true,
						InactivityTimeout = new TimeSpan(0, 10, 0)
					}
				};
			}
		}

		private static NetTcpBinding GetBinding(bool usePortSharing)
		{
			NetTcpBinding binding = Binding;
			// Replaces the PortSharingEnabled = true set in Binding with the caller's choice.
			binding.PortSharingEnabled = usePortSharing;
			return binding;
		}

		/// <summary>
		/// Returns the server's reply to Connect. DuplexServiceBase uses it as the ping interval in
		/// seconds.
		/// </summary>
		public int Connect(string serviceIdentifier)
		{
			var simpleDuplexService = CreateChannel();
			return simpleDuplexService.Connect(serviceIdentifier);
		}

		public void Disconnect(string serviceIdentifier)
		{
			var simpleDuplexService = CreateChannel();
			simpleDuplexService.Disconnect(serviceIdentifier);
		}

		private static string GetEndpointAddress(string clientUrl, Type callbackInterfaceType)
		{
			Uri uri = new Uri(clientUrl);
			string host = uri.Host;
			return String.Format(
				CultureInfo.InvariantCulture,
				"net.tcp://{0}/DuplexService/{1}",
				host,
				callbackInterfaceType.Name);
		}

		public Task<int> ConnectAsync(string serviceIdentifier)
		{
			// Exceptions from Connect surface through the returned task.
			return Task.Factory.StartNew(() => Connect(serviceIdentifier));
		}

		public Task DisconnectAsync(string serviceIdentifier)
		{
			return Task.Factory.StartNew(
				() =>
					{
						Disconnect(serviceIdentifier);
					});
		}
	}
}
