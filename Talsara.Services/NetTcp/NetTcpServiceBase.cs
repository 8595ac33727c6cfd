/*
 * Hosts the concrete service over net.tcp. Init builds a ServiceHost for the derived class,
 * exposes contract T at an address built from the machine name and T's name, lifts the binding and
 * serializer limits, then opens the host. A failure is reported through
 * OnServiceinitializationFailed and the host is aborted. Dispose closes the host, guarded by the
 * Disposed flag, before base disposal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Talsara.Services.NetTcp
{
	public class NetTcpServiceBase<T> : ServiceBase
	{
		public ServiceHost ServiceHost { get; private set; }

		[SuppressMessage(
			"Microsoft.Usage",
			"CA2214:Do not call overridable methods in constructors",
			Justification = "Enables a clean construction pattern.")]
		[SuppressMessage(
			"Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope",
			Justification = "Object disposal is managed.")]
		public void Init()
		{
			// GetType() hosts the runtime derived class rather than this base, so that class must
			// implement T.
			ServiceHost = new ServiceHost(GetType());
			try
			{
				var netTcpBinding = new NetTcpBinding(SecurityMode.None)
				                    {
					                    ReaderQuotas =
						                    {
							                    MaxArrayLength = Int32.MaxValue,
							                    MaxStringContentLength = Int32.MaxValue
						                    },
					                    CloseTimeout = new TimeSpan(0, 10, 0),
					                    OpenTimeout = new TimeSpan(0, 10, 0),
					                    ReceiveTimeout = new TimeSpan(0, 10, 0),
					                    SendTimeout = new TimeSpan(0, 10, 0),
					                    TransferMode = TransferMode.Buffered,
					                    MaxBufferSize = Int32.MaxValue,
					                    MaxReceivedMessageSize = Int32.MaxValue,
					                    PortSharingEnabled = true
				                    };
				string endPointAddress = string.Format(CultureInfo.InvariantCulture,
					"net.tcp://{0}/{1}", Dns.GetHostName(), typeof (T).Name);
				ServiceHost.AddServiceEndpoint(typeof(T), netTcpBinding, endPointAddress);
				// Raising MaxItemsInObjectGraph on each operation of the first endpoint lets large
				// object graphs pass the serializer's default item limit.
				foreach (var operation in ServiceHost.Description.Endpoints[0].Contract.Operations)
				{
					var dataContractBehavior =
						operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
					if (dataContractBehavior != null)
					{
						dataContractBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
					}
				}
				ServiceHost.Open();
			}
			catch (Exception ex)
			{
				OnServiceinitializationFailed(GetType().Name, ex);
				// Abort discards a host that may be faulted, where Close could throw again.
				if (ServiceHost != null)
				{
					ServiceHost.Abort();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!Disposed)
			{
				if (disposing && ServiceHost != null)
				{
					ServiceHost.Close();
					// Clearing the reference means a later Dispose call skips this block.
					ServiceHost = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
