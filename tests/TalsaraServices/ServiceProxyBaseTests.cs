/*
 * Tests ServiceProxyBase against a real WCF echo service that listens on a free loopback port.
 * xUnit builds one EchoHost per test class and shares it, and each test instance makes its own
 * TestProxy to that address. The proxy and the host both get their binding from NewBinding, a
 * WSHttpBinding with no security, so the two ends match. The service sends back the credentials
 * and the version it reads from the message headers, which lets the tests see what the proxy sent.
 * The tests also check faults, the client-version inspector, the async callback and the number of
 * tries against an address where nothing listens.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using Talsara.Services;
using Talsara.Services.WsHttp;
using Xunit;

namespace Lie.Tests.TalsaraServices
{
    [ServiceContract(Namespace = ServiceConstants.SERVICE_NAMESPACE)]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);

        [OperationContract]
        void Store(string text);

        [OperationContract]
        string Fail();

        /// <summary>
        /// Per the tests, version 1.9 and a missing version are refused with a fault whose message
        /// contains "too old", and 2.0 is accepted.
        /// </summary>
        [OperationContract]
        [ClientVersionInspector(MinimalClientVersion = "2.0")]
        string NewClientsOnly();
    }

    /// <summary>
    /// No host serves this contract; it only gives a proxy a type to call at a port where nothing
    /// listens.
    /// </summary>
    [ServiceContract(Namespace = ServiceConstants.SERVICE_NAMESPACE)]
    public interface IUnreachableService
    {
        [OperationContract]
        string Echo(string text);
    }

    public class EchoService : IEchoService
    {
        /// <summary>
        /// Store returns nothing, so the echoed text is kept here for the test to read; it is
        /// static because the test never sees the service instance the host creates.
        /// </summary>
        public static string Stored;

        public string Echo(string text)
        {
            var credentials = OperationContextExtensions.ReadCredentialsFromHeader();
            // For Echo("hi") sent by alice/secret with version 1.2.3 this returns
            // "hi|alice|secret|1.2.3".
            return string.Join("|", text, credentials.UserName, credentials.Password, OperationContextExtensions.ReadVersionFromHeader());
        }

        public void Store(string text)
        {
            Stored = Echo(text);
        }

        public string Fail()
        {
            // The thrown exception goes through ExceptionMonitor, and the tests expect the caller
            // to get a FaultException whose message is "broken".
            return ExceptionMonitor.Execute<string>(() => { throw new InvalidOperationException("broken"); });
        }

        public string NewClientsOnly()
        {
            // Mono's dispatcher never runs parameter inspectors: run the ones the contract's
            // operation behaviours registered, as the dispatcher on .NET does before the call.
            var dispatch = OperationContext.Current.EndpointDispatcher.DispatchRuntime.Operations["NewClientsOnly"];
            foreach (var inspector in dispatch.ParameterInspectors)
            {
                // The operation takes no parameters, so the inputs are empty; an inspector that
                // refuses the call throws here, before "ok" is returned.
                inspector.BeforeCall(dispatch.Name, new object[0]);
            }

            return "ok";
        }
    }

    /// <summary>
    /// Each call sends the fixed user alice with password secret; the binding is set before the
    /// endpoint address.
    /// </summary>
    public class TestProxy<T> : ServiceProxyBase<T>
    {
        public TestProxy(string address)
        {
            Binding = ServiceProxyBaseTests.NewBinding();
            ServiceEndpoint = address;
        }

        public void Call(ServiceMethod call, Version version)
        {
            Run(call, "alice", "secret", true, version);
        }

        public TResult Call<TResult>(ServiceMethod<TResult> call, Version version)
        {
            return Run(call, "alice", "secret", true, version);
        }

        public void CallAsync<TResult>(ServiceMethod<TResult> call, ServiceCallback<TResult> callback)
        {
            // The async path always sends version 1.0.
            RunAsync(call, callback, "alice", "secret", true, new Version(1, 0));
        }
    }

    public sealed class EchoHost : IDisposable
    {
        public EchoHost()
        {
            Address = "http://127.0.0.1:" + ServiceProxyBaseTests.FreePort() + "/EchoService.svc";
            Host = new ServiceHost(typeof(EchoService), new Uri(Address));
            Host.AddServiceEndpoint(typeof(IEchoService), ServiceProxyBaseTests.NewBinding(), "");
            // Mono sends a FaultException's reason only as exception detail.
            Host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            // The host is opened once, before any test of the class runs, and it is closed in
            // Dispose after the last one.
            Host.Open();
        }

        public string Address { get; private set; }

        public ServiceHost Host { get; private set; }

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class ServiceProxyBaseTests : IClassFixture<EchoHost>
    {
        private readonly TestProxy<IEchoService> proxy;

        public ServiceProxyBaseTests(EchoHost host)
        {
            proxy = new TestProxy<IEchoService>(host.Address);
        }

        internal static WSHttpBinding NewBinding()
        {
            return new WSHttpBinding(SecurityMode.None);
        }

        internal static int FreePort()
        {
            // Port 0 makes the OS choose an unused port; the listener is stopped so the port is
            // free again for the host, or stays unbound for the unreachable test.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void RunPassesCredentialsAndVersionInTheHeadersAndReturnsTheResult()
        {
            // The version parts 1, 2 and 3 come back as "1.2.3" after the two credentials.
            Assert.Equal("hi|alice|secret|1.2.3", proxy.Call(s => s.Echo("hi"), new Version(1, 2, 3)));

            proxy.Call(s => s.Store("stored"), new Version(1, 2, 3));
            Assert.Equal("stored|alice|secret|1.2.3", EchoService.Stored);
        }

        [Fact]
        public void ExceptionMonitorTurnsAServerExceptionIntoAFaultThatReachesTheCaller()
        {
            // The version is null because Fail does not look at it.
            var fault = Assert.ThrowsAny<FaultException>(() => proxy.Call(s => s.Fail(), null));
            Assert.Equal("broken", fault.Message);

            // The void overload of Call must raise the same fault.
            Assert.ThrowsAny<FaultException>(() => proxy.Call(s => { s.Fail(); }, null));
        }

        [Fact]
        public void ClientVersionInspectorRefusesAnOlderClient()
        {
            var fault = Assert.ThrowsAny<FaultException>(() => proxy.Call(s => s.NewClientsOnly(), new Version(1, 9)));
            Assert.Contains("too old", fault.Message);
            // A client that sends no version is refused as well.
            Assert.ThrowsAny<FaultException>(() => proxy.Call(s => s.NewClientsOnly(), null));

            Assert.Equal("ok", proxy.Call(s => s.NewClientsOnly(), new Version(2, 0)));
        }

        [Fact]
        public void RunAsyncHandsAFaultToItsCallback()
        {
            Exception received = null;
            var done = new ManualResetEventSlim();
            // The call runs on another thread; waiting at most 30 seconds makes the test fail
            // instead of hang when the callback is never invoked.
            Task.Run(() => proxy.CallAsync(s => s.Fail(), (result, error) => { received = error; done.Set(); }));

            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            Assert.IsAssignableFrom<FaultException>(received);
        }

        [Fact]
        public void AnUnreachableAddressFailsAfterThreeTries()
        {
            var unreachable = new TestProxy<IUnreachableService>("http://127.0.0.1:" + FreePort() + "/UnreachableService.svc");
            int tries = 0;

            // The delegate counts each time the proxy invokes it, so the count equals the number
            // of tries.
            Assert.ThrowsAny<CommunicationException>(() => unreachable.Call(s => { tries++; return s.Echo("hi"); }, null));
            Assert.Equal(3, tries);
        }
    }
}
