// Stand-in for the EPD server: a console program that hosts the six EPD services over HTTP at
// {ServerUrl}Services/{Name}.svc, with the binding the program uses (WSHttpBinding, security None;
// the user and password travel in message headers) and every failure sent as FaultException<EcoEpdFault>.
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using Talsara.Services;
using VeldaZo.Exceptions;
using VeldaZo.Interfaces.Services;

namespace EpdServer
{
    internal static class Program
    {
        private static void Main()
        {
            string serverUrl = Setting("ServerUrl", "http://localhost:8733/");
            if (!serverUrl.EndsWith("/", StringComparison.Ordinal))
            {
                serverUrl += "/";
            }
            string baseFolder = AppDomain.CurrentDomain.BaseDirectory;
            Data.Open(Path.Combine(baseFolder, Setting("DataFolder", "Data")), Path.Combine(baseFolder, "users.xml"));
            Data.ClientVersionCheck = new ClientVersionInspectorAttribute { MinimalClientVersion = Setting("MinimalClientVersion", "1.0.0.0") };

            ServiceHost[] hosts =
            {
                Host(typeof(LoginService), typeof(ILoginService), serverUrl),
                Host(typeof(EpdDocumentService), typeof(IEpdDocumentService), serverUrl),
                Host(typeof(EpdStatusService), typeof(IEpdStatusService), serverUrl),
                Host(typeof(EpdAuthorisationService), typeof(IEpdAuthorisationService), serverUrl),
                Host(typeof(EpdAttachmentService), typeof(IEpdAttachmentService), serverUrl),
                Host(typeof(EpdContactService), typeof(IEpdContactService), serverUrl),
            };
            // Every change is saved at once, so Ctrl+C (ending the process) loses nothing.
            Console.WriteLine("EPD server stand-in: services at {0}Services/, data in {1}. Ctrl+C stops it.", serverUrl, Data.Folder);
            Thread.Sleep(Timeout.Infinite);
            GC.KeepAlive(hosts);
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }

        private static ServiceHost Host(Type service, Type contract, string serverUrl)
        {
            // Built in code: Mono can't build a binding from the configuration by name, and message
            // security fails there, so the credentials come in headers over an unsecured binding.
            var binding = new WSHttpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max,
            };
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, binding, new Uri(string.Format("{0}Services/{1}.svc", serverUrl, contract.Name.Substring(1))));
            host.Description.Behaviors.Add(new FaultBehavior());
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// Sends every exception of an operation as FaultException&lt;EcoEpdFault&gt;, its ExceptionType being
    /// the exception's type name (the program looks for "MessageSecurityException" and
    /// "InvalidClientVersionException").
    /// </summary>
    internal sealed class FaultBehavior : IServiceBehavior, IErrorHandler
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcherBase dispatcher in serviceHostBase.ChannelDispatchers)
            {
                ((ChannelDispatcher)dispatcher).ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public bool HandleError(Exception error)
        {
            // Mono hands the operation's exception over wrapped in a TargetInvocationException.
            Exception cause = error is System.Reflection.TargetInvocationException && error.InnerException != null ? error.InnerException : error;
            Console.WriteLine("{0:HH:mm:ss} {1}: {2}", DateTime.Now, cause.GetType().Name, cause.Message);
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is FaultException)
            {
                return;
            }
            // The request action ends in ".../ILoginService/CheckCredentials".
            string action = OperationContext.Current != null ? OperationContext.Current.IncomingMessageHeaders.Action ?? string.Empty : string.Empty;
            string[] parts = action.Split('/');
            string serviceName = parts.Length > 1 ? parts[parts.Length - 2].Substring(1) : string.Empty;
            var exception = new FaultException<EcoEpdFault>(new EcoEpdFault(serviceName, parts[parts.Length - 1], error), new FaultReason(error.Message));
            fault = Message.CreateMessage(version, exception.CreateMessageFault(), action + "EcoEpdFaultFault");
        }
    }
}
