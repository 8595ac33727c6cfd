/*
 * Keeps a process-wide registry of duplex services by name, filled by subclasses through Init. The
 * static GetChannel looks a service up by the simple type name of TCallbackInterface and lets that
 * service build the channel through GetChannelOfService. A service is therefore found only if it
 * was registered under exactly its callback interface's type name.
 */
using System.Collections.Generic;

namespace Talsara.Services.NetTcpDuplex
{
    public abstract class DuplexInitializationServiceBase : ServiceBase
    {
        #region Fields

        private static readonly Dictionary<string, DuplexInitializationServiceBase> _serviceDict = new Dictionary<string, DuplexInitializationServiceBase>();

        #endregion Fields

        #region Protected Constructors

        protected DuplexInitializationServiceBase()
            : base()
        {
        }

        #endregion Protected Constructors

        #region Protected Methods

        protected void Init(string serviceName, DuplexInitializationServiceBase implementation)
        {
            lock (_serviceDict)
            {
                // Dictionary.Add throws on a duplicate key, so a second Init with the same name
                // fails.
                _serviceDict.Add(serviceName, implementation);
            }
        }

        protected abstract ServiceChannel<TCallbackInterface> GetChannelOfService<TCallbackInterface>(string serviceIdentifier);

        #endregion Protected Methods

        #region Public Methods

        public static ServiceChannel<TCallbackInterface> GetChannel<TCallbackInterface>(string serviceIdentifier)
        {
            DuplexInitializationServiceBase service;
            if (_serviceDict.TryGetValue(typeof(TCallbackInterface).Name, out service))
            {
                return service.GetChannelOfService<TCallbackInterface>(serviceIdentifier);
            }

            // Returns null when no service is registered under that name; the caller must check
            // for it.
            return null;
        }

        #endregion Public Methods
    }
}
