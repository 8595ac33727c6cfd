using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Talsara.Services.NetTcpDuplex
{
	/// <summary>
	/// Base class for services(Server) using the duplex channel to communicate with the client <br/>
	/// (intended to be global instance of application)
	/// </summary>
	/// <typeparam name="TCallback">interface type of callback</typeparam>
	/// <typeparam name="TInitialization">type of interface used to initialize the duplex service </typeparam>
	public class DuplexServiceBase<TCallback, TInitialization> : ServiceBase, IDuplexCallbackService where TInitialization : class, IDuplexInitializationServiceBase
	{
		#region Public Events

		/// <summary>
		/// Triggered if the open state of the duplex communication changes
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		public event EventHandler<EventArgs> OpenStateChanged;

		#endregion

		#region Non-public members

		private readonly object channelMonitor = new object();
		private Timer checkChannelTimer;
		private string serviceIdentifier;
		private DuplexServiceInitializationClient<TInitialization> duplexClient;
		/// <summary>
		/// MaxValue marks that no ping has arrived since the channel was (re)opened, so the timer
		/// check skips the timeout test.
		/// </summary>
		private DateTime nextExpectedClientPing = DateTime.MaxValue;
		private bool isOpen;
		private string clientUrl;
		private bool usePortSharing;

		#endregion Non Public Members

		#region Properties

		/// <summary>
		/// Whether the duplex communication is open
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return isOpen;
			}
			// Stops the check timer before OpenStateChanged is raised, so handlers never see a
			// closed state while the timer can still fire.
			private set
			{
				// Raise events only for transitions
				if (isOpen == value)
				{
					return;
				}

				if (!value)
				{
					DestroyCheckChannelTimer();
				}

				isOpen = value;

				RaiseOpenStateChanged();
			}
		}

		/// <summary>
		/// Interval in seconds the ping call from the client should be called
		/// </summary>
		public int PingInterval { get; private set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Ping the server from the client, to signal, that the client is alive
		/// </summary>
		public void Ping()
		{
			// Moves the deadline PingInterval seconds ahead of now.
			nextExpectedClientPing = DateTime.UtcNow.AddSeconds(PingInterval);
		}

		/// <summary>
		/// Initialize the duplex listener with the identifier and callback method
		/// </summary>
		/// <param name="urlOfClient"> Full Url of client, e.g. net.tcp://MyComputer/MyService/More </param>
		/// <param name="identifier"> communication identifier, like &quot;MyApp.&quot; + Thread.CurrentThread.ManagedThreadId </param>
		/// <param name="usePortSharing"> Should net.tcp port sharing(4.5.1) be used </param>
		public void Init(string urlOfClient, string identifier, bool usePortSharing)
		{
			try
			{
				clientUrl = urlOfClient;
				serviceIdentifier = identifier;
				this.usePortSharing = usePortSharing;
				OpenChannel();
			}
			catch (Exception ex)
			{
				// Init never throws; failures are reported through OnServiceinitializationFailed
				// instead.
				OnServiceinitializationFailed(GetType().Name, ex);
			}
		}

		private void TryConnectUntilSucceed()
		{
			System.Threading.Tasks.Task.Factory.StartNew(
				() =>
				{
					// Waiting until brand new channel successfully connected 
					do
					{
						// Stops retrying once the channel has been closed in the meantime.
						if (duplexClient == null)
						{
							break;
						}

						try
						{
							// The server supplies the ping interval in seconds.
							PingInterval = duplexClient.Connect(serviceIdentifier);
							IsOpen = true;
							Ping();

							// Replaces any timer left from an earlier connection, so only one
							// timer checks the channel.
							DestroyCheckChannelTimer();

							// Checks twice per ping interval, e.g. PingInterval 10 gives a 5000 ms
							// interval.
							checkChannelTimer = new Timer
							                    {
								                    Interval = PingInterval / 2.0 * 1000,
								                    AutoReset = true
							                    };
							checkChannelTimer.Elapsed += CheckChannelTimer_Elapsed;
							checkChannelTimer.Start();
							OnServiceStateInfo(
								string.Format(
									CultureInfo.InvariantCulture,
									"Channel {0} to server {1} sucessfully opened.",
									GetType(),
									clientUrl));
							break;
						}
						catch (Exception)
						{
							// Failed! Wait 1 second until trying again. 
							System.Threading.Thread.Sleep(1000);
						}
					}
					while (duplexClient != null && !Disposed);
				});
		}

		private void OpenChannel()
		{
			lock (channelMonitor)
			{
				// Open new
				try
				{
					var callbackInstanceContext = new System.ServiceModel.InstanceContext(this);
					duplexClient = new DuplexServiceInitializationClient<TInitialization>(
						callbackInstanceContext,
						clientUrl,
						typeof(TCallback),
						usePortSharing);
				}
				catch (Exception ex)
				{
					OnServiceFault("Failed to create channel", ex);
					CloseChannel(true);
					return;
				}

				// Connecting runs on a background task, so OpenChannel returns before the channel
				// is open and the lock is not held during retries.
				TryConnectUntilSucceed();
			}
		}

		/// <summary>
		/// Closes the channel and destroys it
		/// </summary>
		private void CloseChannel(bool callDisconnect = true)
		{
			lock (channelMonitor)
			{
				if (duplexClient != null)
				{
					try
					{
						// Resetting IsOpen first stops the check timer and raises OpenStateChanged
						// before the channel is torn down.
						IsOpen = false;

						if (callDisconnect)
						{
							// Disconnect is attempted only in the Opened or Created state.
							if (duplexClient.State == System.ServiceModel.CommunicationState.Opened ||
								duplexClient.State == System.ServiceModel.CommunicationState.Created)
							{
								try
								{
									duplexClient.Disconnect(serviceIdentifier);
								}
								catch
								{
									// Silently fail server is maybe not aware on the client
								}
							}
						}

						duplexClient.Close();
						duplexClient = null;
						// Resetting makes the next connection wait for its first ping before
						// timeouts are checked.
						nextExpectedClientPing = DateTime.MaxValue;
					}
					catch (Exception ex)
					{
						OnServiceFault("Failed to close channel", ex);
					}
				}
			}
		}

		private void RaiseOpenStateChanged()
		{
			if (OpenStateChanged != null)
			{
				OpenStateChanged(this, new EventArgs());
			}
		}

		#endregion Public Methods

		#region Overrides

		/// <summary>
		/// Dispose object after done
		/// </summary>
		protected override void Dispose(bool bDisposing)
		{
			// The channel is closed only on the first explicit dispose.
			if (!Disposed)
			{
				if (bDisposing)
				{
					// Close communication
					CloseChannel();
				}
			}

			base.Dispose(bDisposing);
		}

		#endregion
		#region Private

		private void DestroyCheckChannelTimer()
		{
			if (checkChannelTimer != null)
			{
				checkChannelTimer.Stop();
				checkChannelTimer.Elapsed -= CheckChannelTimer_Elapsed;
				checkChannelTimer.Dispose();
				checkChannelTimer = null;
			}
		}
		
		private void CheckChannelTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (nextExpectedClientPing == DateTime.MaxValue) // Waiting for first call
			{
				return;
			}

			// Try to reconnect to client if no ping arrives
			if (DateTime.UtcNow > nextExpectedClientPing.AddSeconds(PingInterval))
			{
				// One full interval of grace follows the deadline: with PingInterval 10 and a ping
				// at t=0, the reconnect happens only after t=20.
				OnServiceFault(
					string.Format(
						CultureInfo.InvariantCulture,
						"Channel {0} to server {1} missing ping, so close and reconnect.",
						GetType(),
						clientUrl),
					null);
				// Disconnect is skipped because the peer has stopped pinging.
				CloseChannel(false);
				OpenChannel();
			}
		}

		#endregion Private
	}
}
