/*
 * Hosts the running subclass as a WCF service listening on a local private MSMQ queue named after
 * contract T. Init creates the queue as transactional if it does not exist, builds the net.msmq
 * address, optionally with a port, and opens a ServiceHost for the derived type with an unsecured
 * binding. Any failure is passed to OnServiceinitializationFailed instead of being thrown. Dispose
 * closes the host.
 */
using System;
using System.Globalization;
using System.Messaging;
using System.ServiceModel;

namespace Talsara.Services.MSMQ
{
    public class MsmqServiceBase<T> : ServiceBase
    {
        protected MsmqServiceBase()
            : base()
        {
        }

        public ServiceHost ServiceHost { get; private set; }
        
        /// <summary>
        /// Inizializza la gestione delle code
        /// </summary>
        /// <param name="port">Porta sulla quale è in ascolto il servizio, se zero non viene utilizzata</param>
        protected void Init(int port = 0)
        {
            try
            {
                // Genero la coda se non esiste
                string serviceUrl = string.Format(@".\private$\{0}", typeof(T).Name);
                if (!MessageQueue.Exists(serviceUrl))
                {
                    // The second argument true creates the queue as transactional.
                    MessageQueue.Create(serviceUrl, true);
                }

                string address;
                if (port > 0)
                {
                    address = string.Format(CultureInfo.InvariantCulture, "net.msmq://localhost:{0}/private/{1}", port, typeof(T).Name);
                }
                else
                {
                    address = string.Format(CultureInfo.InvariantCulture, "net.msmq://localhost/private/{0}", typeof(T).Name);
                }

                //initialize Host
                var binding = new NetMsmqBinding(NetMsmqSecurityMode.None);
                // The host is given the runtime type, not this instance, so WCF creates its own
                // instances of the derived class to serve calls.
                this.ServiceHost = new ServiceHost(this.GetType());
                this.ServiceHost.AddServiceEndpoint(typeof(T), binding, address);
                this.ServiceHost.Open();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so after a failure ServiceHost can be null or
                // left unopened.
                OnServiceinitializationFailed(GetType().Name, ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The host is closed only on the first dispose; the base class is still called every
            // time.
            if (!Disposed)
            {
                if (disposing)
                {
                    // release other disposable objects
                    if (this.ServiceHost != null)
                    {
                        this.ServiceHost.Close();
                        this.ServiceHost = null;
                    }
                }
            }

            base.Dispose(disposing);
        }
    }
}
