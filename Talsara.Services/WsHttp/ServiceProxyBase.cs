using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;

namespace Talsara.Services.WsHttp {
    /// <summary>
    /// Class ServiceProxyBase.
    /// </summary>
    /// <typeparam name="T">The type of the interface type the WCF service should provide.</typeparam>
    [DebuggerStepThrough]
    public abstract class ServiceProxyBase<T> : ClientBase
    {
        /// <summary>
        /// Delegate ServiceMethod
        /// </summary>
        /// <param name="service">The instance <see cref="T"/></param>
        public delegate void ServiceMethod(T service);

        /// <summary>
        /// Delegate ServiceMethod
        /// </summary>
        /// <typeparam name="TServiceResult">The type of result <see cref="TServiceResult"/></typeparam>
        /// <param name="service">The instance <see cref="T"/></param>
        /// <returns><typeparamref name="TServiceResult"/></returns>
        public delegate TServiceResult ServiceMethod<out TServiceResult>(T service);

        /// <summary>
        /// Delegate ServiceCallback
        /// </summary>
        /// <param name="error">The error to occus <see cref="Exception"/></param>
        public delegate void ServiceCallback(Exception error);

        /// <summary>
        /// Delegate ServiceCallback
        /// </summary>
        /// <typeparam name="TServiceResult">The type for result <see cref="TServiceResult"/></typeparam>
        /// <param name="result">The result of operation <see cref="TServiceResult"/></param>
        /// <param name="error">The error to occus <see cref="Exception"/></param>
        public delegate void ServiceCallback<in TServiceResult>(TServiceResult result, Exception error);

        /// <summary>
        /// Gets or sets the certificate.
        /// </summary>
        /// <value>
        /// The certificate.
        /// </value>
        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// Gets or sets the proxy URI.
        /// </summary>
        /// <value>
        /// The proxy URI.
        /// </value>
        public Uri ProxyUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use the default web proxy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if we should use the default web proxy; otherwise, <c>false</c>.
        /// </value>
        public bool UseDefaultWebProxy { get; set; }

        /// <summary>
        /// The maximum tries
        /// </summary>
        private const int MAXIMUM_TRIES = 3;

        /// <summary>
        /// the channel factory.
        /// </summary>
        private static ChannelFactory<T> _factory;

        /// <summary>
        /// Guards access to the shared channel factory.
        /// </summary>
        private static readonly object _factoryLock = new object();

        /// <summary>
        /// Gets or sets the binding to use for the connection.
        /// </summary>
        /// <value>The binding to use for the connection.</value>
        /// <remarks>
        /// The WsHttpBinding should actually be the standard binding for every WCF connection,
        /// cause it provides since WCF 3.5 a very good and secure protection!
        /// </remarks>
        protected Binding Binding {get;set;}

        /// <summary>
        /// Gets or sets the service endpoint.
        /// </summary>
        /// <value>The service endpoint.</value>
        protected string ServiceEndpoint { get; set; }

        /// <summary>
        /// Called when the channel factory is created.
        /// </summary>
        /// <param name="operationDescriptionCollection">The operation description collection.</param>
        /// <remarks>
        /// When implementing this method you can check whether the service method requires
        /// the user to have a certain permission to access it.
        /// </remarks>
        protected virtual void OnChannelFactoryCreated(OperationDescriptionCollection operationDescriptionCollection) {
        }

        /// <summary>
        /// Called when [service call failed with fault exception].
        /// </summary>
        /// <param name="serviceEndpoint">The service endpoint.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>Exception.</returns>
        /// <remarks>Override this method to get the custom exception whether the request failed</remarks>
        protected virtual Exception OnServiceCallFailedWithFaultException(string serviceEndpoint, FaultException exception) {
            // By default the fault is passed on unchanged. In the generic path that means the
            // original exception is rethrown.
            return exception;
        }

        /// <summary>
        /// Runs the specified service call.
        /// </summary>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        /// <exception cref="System.Exception"></exception>
        protected virtual void Run(ServiceMethod serviceCall, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            // Errors are returned as values by RunInternal and thrown here, so synchronous callers
            // see them as exceptions.
            var error = RunInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion);
            if (error != null) {
                throw error;
            }
        }

        /// <summary>
        /// Runs the specified service call.
        /// </summary>
        /// <typeparam name="TResult">The type of result.</typeparam>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        /// <returns><typeparamref name="TResult"/></returns>
        /// <exception cref="System.Exception"></exception>
        protected virtual TResult Run<TResult>(ServiceMethod<TResult> serviceCall, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            var result = RunInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion);
            // Item2 holds the converted error and Item1 the result. Item1 is only meaningful when
            // Item2 is null.
            if (result.Item2 != null) {
                throw result.Item2;
            }

            return result.Item1;
        }

        /// <summary>
        /// Runs the asynchronous.
        /// </summary>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        protected virtual async void RunAsync(ServiceMethod serviceCall, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            // The returned error is discarded, so a failed call has no visible effect for the
            // caller of this overload.
            await RunAsyncInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion);
        }

        /// <summary>
        /// Runs the asynchronous.
        /// </summary>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        protected virtual async void RunAsync(ServiceMethod serviceCall, ServiceCallback callback, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            // After the await, execution resumes on the captured synchronization context when
            // there is one, so the callback can touch UI state.
            var exception = await RunAsyncInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion);

            // A null callback is allowed and simply skips notification.
            if (callback != null) {
                // A null argument means the call succeeded.
                callback(exception);
            }
        }

        /// <summary>
        /// Runs the asynchronous.
        /// </summary>
        /// <typeparam name="TResult">The type of result.</typeparam>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        protected virtual async void RunAsync<TResult>(ServiceMethod<TResult> serviceCall, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            // The result and any returned error are discarded; only the call's side effects
            // remain.
            await RunAsyncInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion);
        }

        /// <summary>
        /// Runs the asynchronous.
        /// </summary>
        /// <typeparam name="TResult">The type of result.</typeparam>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        protected virtual async void RunAsync<TResult>(ServiceMethod<TResult> serviceCall, ServiceCallback<TResult> callback, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            var result = await RunAsyncInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion);

            if (callback != null) {
                // The callback gets either a result with a null error, or default(TResult) with
                // the error.
                callback(result.Item1, result.Item2);
            }
        }

        /// <summary>
        /// Try to call the WCF service three times.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="tryNumber">The number of Tries.</param>
        private static void DoTryThreeTimes(Action action, int tryNumber = 0) {
            try {
                action();
            } catch (FaultException) {
                throw;
            } catch (System.ServiceModel.Security.MessageSecurityException) {
                throw;
            } catch (System.ServiceModel.Security.SecurityAccessDeniedException) {
                throw;
            } catch (CommunicationException ex) {
                // Only the remaining communication failures, such as a lost connection, reach the
                // retry.
                TryAgain(action, tryNumber, ex);
            }
        }

        /// <summary>
        /// Performs the service operation and tries it three times.
        /// </summary>
        /// <typeparam name="TResult">The type of result</typeparam>
        /// <param name="function">The function.</param>
        /// <param name="tryNumber">The number of try.</param>
        /// <returns><typeparamref name="TResult"/></returns>
        private static TResult DoTryXTimes<TResult>(Func<TResult> function, int tryNumber = 0) {
            try {
                return function();
            } catch (FaultException) {
                throw;
            } catch (System.ServiceModel.Security.MessageSecurityException) {
                throw;
            } catch (System.ServiceModel.Security.SecurityAccessDeniedException) {
                throw;
            } catch (CommunicationException ex) {
                return TryAgain(function, tryNumber, ex);
            }
        }

        /// <summary>
        /// Tries the operation asynchronous again.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="function">The function.</param>
        /// <param name="tryNumber">The try number.</param>
        /// <param name="exception">The exception.</param>
        /// <returns></returns>
        private static T TryAgain<T>(Func<T> function, int tryNumber, Exception exception) {
            // tryNumber starts at 0, so attempts 0, 1 and 2 give three calls in all. After the
            // third failure the last CommunicationException is thrown to the caller.
            if (tryNumber >= MAXIMUM_TRIES - 1) {
                throw exception;
            }
            return DoTryXTimes(function, tryNumber + 1);
        }

        /// <summary>
        /// Tries the again for operation that return no value.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="tryNumber">The try number.</param>
        /// <param name="exception">The exception.</param>
        private static void TryAgain(Action function, int tryNumber, Exception exception) {
            // Same limit as the generic overload: three calls in all, then the last
            // CommunicationException is thrown.
            if (tryNumber >= MAXIMUM_TRIES - 1) {
                throw exception;
            }
            DoTryThreeTimes(function, tryNumber + 1);
        }

        /// <summary>
        /// Gets the channel factory.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>ChannelFactory{`0}.</returns>
        /// <exception cref="System.Exception"></exception>
        private ChannelFactory<T> GetFactory(string userName = null, string password = null) {
            var isFactoryRefreshed = false;
            // The factory is static, so one instance is shared by every proxy of the same T.
            // Binding and proxy settings are applied only when it is first built; later instances
            // reuse it with whatever Binding, ProxyUri and ServiceEndpoint the first instance had.
            if (_factory == null) {
                var binding = Binding as BasicHttpBinding;
                var binding2 = Binding as WSHttpBinding;

                if (binding != null) {
                    // The default system proxy is used only when no explicit ProxyUri is given, so
                    // an explicit proxy always takes precedence over UseDefaultWebProxy.
                    binding.UseDefaultWebProxy = ProxyUri == null && UseDefaultWebProxy;
                    binding.BypassProxyOnLocal = true;

                    if (ProxyUri != null) {
                        binding.ProxyAddress = ProxyUri;
                    }
                } else if (binding2 != null) {
                    binding2.UseDefaultWebProxy = ProxyUri == null && UseDefaultWebProxy;
                    binding2.BypassProxyOnLocal = true;

                    if (ProxyUri != null) {
                        binding2.ProxyAddress = ProxyUri;
                    }
                }

                // The first factory goes through the virtual CreateFactory so subclasses can
                // customise it.
                _factory = CreateFactory(Binding, ServiceEndpoint);

                // Subclasses inspect the contract's operations here, for example to check
                // permissions, each time a factory is built.
                OnChannelFactoryCreated(_factory.Endpoint.Contract.Operations);
                isFactoryRefreshed = true;
            } else {
                // WCF makes factory credentials read-only once the factory has opened, so a
                // different user needs a new factory rather than new values on the old one.
                if (_factory != null && _factory.Credentials != null) {
                    // Create new Channel when the credentials changed
                    if (!string.Equals(userName, _factory.Credentials.UserName.UserName, StringComparison.OrdinalIgnoreCase)
                        || !string.Equals(password, _factory.Credentials.UserName.Password)) {
                        // Close factory first
                        try {
                            // A failed close is only logged, so switching users still goes ahead.
                            _factory.Close();
                        } catch (Exception e) {
                            Console.WriteLine("Fehler beim Schließen der Factory!\r\n{0}", e);
                        }

                        // This rebuilds the factory after a credential change and calls the hook
                        // again below.
                        _factory = CreateFactory(Binding, ServiceEndpoint);

                        OnChannelFactoryCreated(_factory.Endpoint.Contract.Operations);
                        isFactoryRefreshed = true;
                    }
                }
            }

            // Credentials and the service certificate are written only on a freshly built factory,
            // before any channel is created from it. Writing them to a factory that has already
            // been used would fail.
            if (isFactoryRefreshed && _factory != null && _factory.Credentials != null) {
                _factory.Credentials.UserName.UserName = userName;
                _factory.Credentials.UserName.Password = password;
                _factory.Credentials.ServiceCertificate.DefaultCertificate = Certificate;
            }

            return _factory;
        }

        /// <summary>
        /// Creates a channel from the shared factory while holding the factory lock.
        /// </summary>
        private T CreateService(string userName, string password) {
            lock (_factoryLock) {
                return GetFactory(userName, password).CreateChannel();
            }
        }

        /// <summary>
        /// Writes the credentials and the version into the outgoing headers of the current
        /// operation context scope, each only when asked for.
        /// </summary>
        private static void WriteHeaders(string userName, string password, bool passCredentialsInHeader, Version passVersion) {
            if (passCredentialsInHeader) {
                OperationContextExtensions.WriteCredentialsToHeader(userName, password);
            }

            if (passVersion != null) {
                OperationContextExtensions.WriteVersionToHeader(passVersion);
            }
        }

        /// <summary>
        /// Creates the factory.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        /// <returns>ChannelFactory{`0}.</returns>
        protected virtual ChannelFactory<T> CreateFactory(Binding binding, string remoteAddress) {
            // Override this to configure the factory, for example adding endpoint behaviors,
            // before any channel is created.
            return new ChannelFactory<T>(binding, remoteAddress);
        }

        /// <summary>
        /// Runs the asynchronous.
        /// </summary>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        /// <returns>Task{Exception}.</returns>
        private async Task<Exception> RunAsyncInternal(ServiceMethod serviceCall, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            // The blocking call, including all retries, runs on a thread-pool thread so the caller
            // is not held up.
            return await Task<Exception>.Factory.StartNew(() => RunInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion));
        }

        /// <summary>
        /// Runs the asynchronous.
        /// </summary>
        /// <typeparam name="TResult">The type of result.</typeparam>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        /// <returns><see cref="Task{Tuple{TResult,Exception}}"/></returns>
        private async Task<Tuple<TResult, Exception>> RunAsyncInternal<TResult>(ServiceMethod<TResult> serviceCall, string userName = null, string password = null, bool passCredentialsInHeader = false, Version passVersion = null) {
            // The work runs on the thread pool as in the non-generic overload. A fault thrown by
            // the generic RunInternal is handed back in the tuple, so callbacks receive it.
            try {
                return await Task<Tuple<TResult, Exception>>.Factory.StartNew(() => RunInternal(serviceCall, userName, password, passCredentialsInHeader, passVersion));
            } catch (Exception ex) {
                return new Tuple<TResult, Exception>(default(TResult), ex);
            }
        }

        /// <summary>
        /// Internal operation to run a servicecall with a return value.
        /// </summary>
        /// <typeparam name="TResult">The type of result.</typeparam>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        /// <returns><see cref="Tuple{TResult,Exception}"/></returns>
        /// <exception cref="System.Exception"></exception>
        private Tuple<TResult, Exception> RunInternal<TResult>(ServiceMethod<TResult> serviceCall, string userName, string password, bool passCredentialsInHeader, Version passVersion) {
            // A new channel is created for every call and closed in the finally block. Channels
            // are never reused between calls.
            var service = CreateService(userName, password);

            TResult result = default(TResult);
            Exception error = null;
            try {
                // The scope attaches outgoing headers to calls made on this channel. The headers
                // are written once inside it, and a retry on a replaced channel writes them again
                // in its own scope, so each attempt carries them.
                using (new OperationContextScope((IContextChannel)service)) {
                    WriteHeaders(userName, password, passCredentialsInHeader, passVersion);

                    // A faulted channel is replaced by a new one before the next attempt.
                    Func<TResult> executeServiceCall = () => {
                        if (((ICommunicationObject)service).State != CommunicationState.Faulted) {
                            return serviceCall(service);
                        }

                        ((ICommunicationObject)service).Abort();
                        service = CreateService(userName, password);
                        using (new OperationContextScope((IContextChannel)service)) {
                            WriteHeaders(userName, password, passCredentialsInHeader, passVersion);

                            return serviceCall(service);
                        }
                    };
                    result = DoTryXTimes(executeServiceCall, 0);
                }
            } catch (FaultException ex) {
                // With a return value, a fault is not handed back in the tuple; it always leaves
                // this method as an exception.
                error = OnServiceCallFailedWithFaultException(ServiceEndpoint, ex);

                // When the hook returns nothing or the fault itself, the original fault is
                // rethrown with its stack trace kept. Otherwise the hook's exception is thrown in
                // its place.
                if (error == null || error == ex) {
                    throw;
                }

                throw error;
            } catch (Exception ex) {
                // Any other failure, including retries that ran out, is converted by
                // OnServiceCallFailed and returned as a value rather than thrown.
                error = OnServiceCallFailed(ServiceEndpoint, ex);
            } finally {
                // Only an opened channel is closed. Closing a faulted channel would throw from the
                // finally block and hide the real error.
                if (((ICommunicationObject)service).State == CommunicationState.Opened) {
                    ((ICommunicationObject)service).Close();
                }
            }

            // On failure the result is default(TResult), so callers must check the error before
            // using it.
            return new Tuple<TResult, Exception>(result, error);
        }

        /// <summary>
        /// Internal operation to run a servicecall without a return value.
        /// </summary>
        /// <param name="serviceCall">The service call.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="passCredentialsInHeader">if set to <c>true</c> [pass credentials in header].</param>
        /// <param name="passVersion">The version.</param>
        /// <returns><see cref="Task"/></returns>
        /// <exception cref="System.Exception"></exception>
        private Exception RunInternal(ServiceMethod serviceCall, string userName, string password, bool passCredentialsInHeader, Version passVersion) {
            var service = CreateService(userName, password);

            Exception error = null;
            try {
                using (new OperationContextScope((IContextChannel)service)) {
                    WriteHeaders(userName, password, passCredentialsInHeader, passVersion);

                    Action executeServiceCall = () => serviceCall(service);
                    DoTryThreeTimes(executeServiceCall, 0);
                }
            } catch (FaultException ex) {
                // Without a return value, the converted fault is returned like any other error
                // instead of being thrown.
                error = OnServiceCallFailedWithFaultException(ServiceEndpoint, ex);
            } catch (Exception ex) {
                error = OnServiceCallFailed(ServiceEndpoint, ex);
            } finally {
                if (((ICommunicationObject)service).State == CommunicationState.Opened) {
                    ((ICommunicationObject)service).Close();
                }
            }

            return error;
        }
    }
}
