/*
 * Hosts a WCF duplex endpoint over net.tcp and keeps a registry of client callback channels, keyed
 * by service identifier. Init opens a ServiceHost on this very instance and starts a repeating
 * ping timer. Connect must be called as a service operation: it takes the caller's callback
 * channel, registers it in place of any earlier one under the same identifier, and returns the
 * ping interval. Each timer tick copies the registry, pings every callback in parallel and removes
 * those whose ping throws. Every registry access locks the dictionary itself, and subclasses see
 * registrations, removals and channel close or fault through virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;

namespace Talsara.Services.NetTcpDuplex
{
    /// <summary>
    /// TCallback is the contract type stored per client and pinged by the timer. TInitialization is
    /// the contract type exposed on the net.tcp endpoint that Init opens.
    /// </summary>
    public class DuplexClientBase<TCallback, TInitialization> : DuplexInitializationServiceBase, IDuplexInitializationServiceBase
        where TCallback : IDuplexCallbackService
    {
        #region Fields

        /// <summary>
        /// Holds one callback channel per service identifier and is also the lock object. Every
        /// read or write of it happens under lock (clientCallbackDict), and AddCallback and
        /// RemoveCallback expect their caller to hold that lock.
        /// </summary>
        private readonly Dictionary<string, TCallback> clientCallbackDict = new Dictionary<string, TCallback>();

        #endregion Fields

        #region Protected Constructors

        protected DuplexClientBase()
            : base()
        {
            base.Init(typeof(TCallback).Name, this);
        }

        #endregion Protected Constructors

        #region Public Properties

        public int PingInterval { get; private set; }

        public ServiceHost ServiceHost { get; private set; }

        #endregion Public Properties

        #region Public Methods

        public int Connect(string serviceIdentifier)
        {
            return ExceptionMonitor.Execute<int>(() =>
            {
                // The lock is held across removal, lookup and add, so a reconnect under the same
                // identifier is one step as seen by the ping loop.
                lock (this.clientCallbackDict)
                {
                    // Drops any callback already registered under this identifier, firing
                    // OnConnectionLost, so Dictionary.Add in AddCallback never meets a duplicate
                    // key.
                    this.Disconnect(serviceIdentifier);
                    // GetCallbackChannel reads the channel of the incoming call, so this only
                    // works inside a service operation; outside one, OperationContext.Current is
                    // null.
                    var callback = OperationContext.Current.GetCallbackChannel<TCallback>();
                    this.AddCallback(serviceIdentifier, callback);
                    return this.PingInterval;
                }
            });
        }

        public void Disconnect(string serviceIdentifier)
        {
            ExceptionMonitor.Execute(() =>
            {
                lock (this.clientCallbackDict)
                {
                    if (clientCallbackDict.ContainsKey(serviceIdentifier))
                    {
                        this.RemoveCallback(serviceIdentifier);
                    }
                }
            });
        }

        /// <summary>
        /// Inizializza la gestione dei client
        /// </summary>
        /// <param name="hostingDomain">Il Fully-Qualified-Domain-Name (FQDN) del server dove gira il servizio</param>
        /// <param name="pingInterval">Intervallo, in secondi, dopo il quale verranno pingati i client registrati</param>
        /// <param name="usePortSharing">Abilita la condivisione della porta TCP</param>
        public void Init(string hostingDomain, int pingInterval, bool usePortSharing)
        {
            this.PingInterval = pingInterval;
            this.ServiceHost = new ServiceHost(this);
            try
            {
                // No transport security is used. Every timeout is ten minutes, including the
                // reliable session's inactivity timeout, and the ordered reliable session delivers
                // messages in send order.
                var binding = new NetTcpBinding(SecurityMode.None)
                {
                    CloseTimeout = new TimeSpan(0, 10, 0),
                    OpenTimeout = new TimeSpan(0, 10, 0),
                    ReceiveTimeout = new TimeSpan(0, 10, 0),
                    SendTimeout = new TimeSpan(0, 10, 0),
                    PortSharingEnabled = usePortSharing,
                    ReliableSession = new OptionalReliableSession { Ordered = true, InactivityTimeout = new TimeSpan(0, 10, 0) }
                };

                // The path is DuplexService followed by the callback type's simple name, so each
                // TCallback type gets its own address on the given host.
                var address = string.Format(CultureInfo.InvariantCulture, "net.tcp://{0}/DuplexService/{1}", hostingDomain, typeof(TCallback).Name);
                this.ServiceHost.AddServiceEndpoint(typeof(TInitialization), binding, address);

                // Behaviours are adjusted only when they are already present, for example from
                // configuration; none are added. All endpoint and behaviour changes have to come
                // before Open.
                var metadataBehavior = this.ServiceHost.Description.Behaviors.FirstOrDefault(o => o.GetType() == typeof(ServiceMetadataBehavior)) as ServiceMetadataBehavior;
                if (metadataBehavior != null)
                {
                    metadataBehavior.HttpGetEnabled = false;
                    metadataBehavior.HttpsGetEnabled = false;
                }
                var debugBehavior = this.ServiceHost.Description.Behaviors.FirstOrDefault(o => o.GetType() == typeof(ServiceDebugBehavior)) as ServiceDebugBehavior;
                if (debugBehavior != null)
                {
                    debugBehavior.IncludeExceptionDetailInFaults = false;
                }

                this.ServiceHost.Open();
                this.OnServiceStateInfo(string.Format(CultureInfo.InvariantCulture, "Service {0} initializated at {1}", typeof(TCallback), address));
            }
            catch (Exception ex)
            {
                // Failures are reported and the host is aborted, but the exception is not
                // rethrown, so execution goes on to the timer set-up either way.
                this.OnServiceFault("Exception while initializing: " + this.GetType(), ex);
                if (this.ServiceHost != null)
                {
                    this.ServiceHost.Abort();
                }
            }

            // Timer per il controllo del keep-alive
            var pingTimer = new System.Timers.Timer()
            {
                AutoReset = true,
                Interval = pingInterval * 1000,
            };
            // With AutoReset, Elapsed fires every interval on a thread-pool thread, so a slow ping
            // round can overlap the next one. The interval is pingInterval seconds in
            // milliseconds: 30 gives 30000. Zero or less makes the Interval setter throw outside
            // the try block.
            pingTimer.Elapsed += new System.Timers.ElapsedEventHandler(PingTimer_Elapsed);
            pingTimer.Start();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Raised from a registered channel's Closed event. The registry entry stays until a ping
        /// fails or the client disconnects.
        /// </summary>
        protected virtual void OnCallbackChannelClosed()
        {
        }

        protected virtual void OnCallbackChannelFaulted()
        {
        }

        /// <summary>
        /// Called under the registry lock just before the callback is added. Exceptions from an
        /// override are logged and swallowed, so registration still goes ahead.
        /// </summary>
        protected virtual void OnConnectionEstablished(string serviceIdentifier)
        {
        }

        protected virtual void OnConnectionLost(string serviceIdentifier)
        {
        }

        /// <summary>
        /// Looks the identifier up under the lock and builds the channel wrapper outside it. An
        /// unknown identifier throws.
        /// </summary>
        protected override ServiceChannel<TCallbackInterface> GetChannelOfService<TCallbackInterface>(string serviceIdentifier)
        {
            TCallback callback;
            bool found;
            lock (clientCallbackDict)
            {
                found = clientCallbackDict.TryGetValue(serviceIdentifier, out callback);
            }
            if (found)
            {
                return new ServiceChannel<TCallbackInterface>((TCallbackInterface)Convert.ChangeType(callback, typeof(TCallbackInterface)));
            }

            throw new Exception("No callback channel registered for: " + serviceIdentifier);
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// The caller must hold the registry lock. The hook runs before the entry exists, and
        /// Closed and Faulted are subscribed only when the callback implements
        /// ICommunicationObject.
        /// </summary>
        private void AddCallback(string serviceIdentifier, TCallback callback)
        {
            try
            {
                this.OnConnectionEstablished(serviceIdentifier);
            }
            catch(Exception ex)
            {
                TalsaraServicesEventSource.Log.ErrorInOnConnectionEstablished(ex);
            }
            
            clientCallbackDict.Add(serviceIdentifier, callback);

            var communicationObj = callback as ICommunicationObject;
            if (communicationObj != null)
            {
                communicationObj.Closed += callback_Closed;
                communicationObj.Faulted += callback_Faulted;
            }
        }

        private void PingRegisteredClients()
        {
            KeyValuePair<string, TCallback>[] clients;

            lock (clientCallbackDict)
            {
                // Takes a snapshot under the lock, so the network calls run without holding it and
                // Connect or Disconnect are not held up meanwhile.
                clients = clientCallbackDict.ToArray();
            }

            // Each client is pinged independently. A failed ping reports a fault and removes that
            // client under the lock without affecting the others.
            Parallel.ForEach(clients, client =>
            {
                try
                {
                    using (var scope = new ServiceChannel<TCallback>((TCallback)Convert.ChangeType(client.Value, typeof(TCallback))))
                    {
                        scope.Service.Ping();
                    }
                }
                catch (Exception ex)
                {
                    this.OnServiceFault(string.Format(CultureInfo.InvariantCulture, "Failed to ping client {0} via callback-channel {1}", client.Key, client.Value.GetType()), ex);
                    lock (clientCallbackDict)
                    {
                        this.RemoveCallback(client.Key);
                    }
                }
            });
        }

        /// <summary>
        /// The caller must hold the registry lock. An unknown identifier does nothing. Otherwise
        /// this fires OnConnectionLost, removes the entry and unhooks the handlers added in
        /// AddCallback, so the dropped channel no longer reaches the hooks.
        /// </summary>
        private void RemoveCallback(string serviceIdentifier)
        {
            if (clientCallbackDict.ContainsKey(serviceIdentifier))
            {
                try
                {
                    this.OnConnectionLost(serviceIdentifier);
                }
                catch (Exception ex)
                {
                    TalsaraServicesEventSource.Log.ErrorInOnConnectionLost(ex);
                }

                var callback = clientCallbackDict[serviceIdentifier];
                clientCallbackDict.Remove(serviceIdentifier);

                var communicationObj = callback as ICommunicationObject;
                if (communicationObj != null)
                {
                    communicationObj.Closed -= callback_Closed;
                    communicationObj.Faulted -= callback_Faulted;
                }
            }
        }

        private void PingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Catches anything that escapes a ping round and reports it through OnServiceFault.
            try
            {
                this.PingRegisteredClients();
            }
            catch (Exception ex)
            {
                this.OnServiceFault("Failed to ping registered clients.", ex);
            }
        }

        private void callback_Closed(object sender, EventArgs e)
        {
            this.OnCallbackChannelClosed();
        }

        private void callback_Faulted(object sender, EventArgs e)
        {
            this.OnCallbackChannelFaulted();
        }

        #endregion Private Methods
    }
}
