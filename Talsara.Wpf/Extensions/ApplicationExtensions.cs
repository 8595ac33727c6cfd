using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Threading;
using System.Windows;

namespace Talsara.Wpf.Extensions
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Gestisce le istanze multiple solo dell'applicazione. Questo metodo è normalmente chiamato in Main.cs
        /// prima di caricare la mainform.
        /// Se l'applicazione wpf e non winforms si consiglia di aggiungere le seguenti istruzioni:
        /// StartupUri="" a App.xaml
        /// e 
        /// Shutdown(); a fine del metodo chiamante.
        /// Per la seconda occorre "agganciarsi" ad un evento che noi stabiliamo che indichi il duplicarsi dell'applicazione,
        /// ad esempio un bottone.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <param name="mutexName">Nome del mutex</param>
        /// <param name="parameters">parametri da inpassare all'istanza principale dell'applicazione.</param>
        /// <returns> returns a <see cref="Mutex"/> .</returns>
        public static Mutex SingleInstanceStartup(this Application app, string mutexName, params string[] parameters)
        {
            // Si cerca di ottenere un mutex (oggetto che segnala la presenza di un applicazione)
            var mutex = new Mutex(false, mutexName);

            // Zero timeout: if the named mutex is owned already, this launch acts as a client
            // instead of waiting.
            if (mutex.WaitOne(0, false))
            {
                // Aprimo il canale
                try
                {
                    IpcChannel channel = CreateChannel(mutexName);
                    ChannelServices.RegisterChannel(channel, true);
                    RemotingConfiguration.RegisterWellKnownServiceType(typeof(StartupParameterHandler), "RemotingServer", WellKnownObjectMode.SingleCall);

                    // opzione per gestire i parametri passati all'applicazione principale
                    var handler = new StartupParameterHandler();
                    // The first instance handles its own arguments directly, not through remoting.
                    handler.Handle(parameters);

                    // The caller must keep this mutex alive for the life of the app; if it is
                    // released, the next launch becomes a server.
                    return mutex;
                }
                catch(Exception ex)
                {
                    TalsaraWpfEventSource.Log.AppMutextFailedToCreateServer(mutexName, ex);
                }
            }
            else
            {
                // restituisce il mutex che identifica la chiamata dell'istanza dell'applicazione con nome=mutexName + "_Client"
                Mutex mutexClient = null;
                try
                {
                    // Spins until it owns the client mutex, so only one later launch at a time
                    // talks to the server.
                    do
                    {
                        mutexClient = new Mutex(false, mutexName + "_Client");
                    } while (!mutexClient.WaitOne(0, false));

                    // The fixed port name "Client" is another reason client launches must take
                    // turns.
                    IpcChannel channel = CreateChannel("Client");
                    ChannelServices.RegisterChannel(channel, true);

                    // passo parametri all'applicazione principale
                    StartupParameterHandler handler = (StartupParameterHandler)Activator.GetObject(typeof(StartupParameterHandler), "ipc://" + mutexName + "/RemotingServer");
                    handler.Handle(parameters);
                }
                catch(Exception ex)
                {
                    TalsaraWpfEventSource.Log.AppMutextFailedToCreateClient(mutexName, ex);
                }
                finally
                {
                    // The client mutex is always released, even when sending fails, so later
                    // launches can proceed.
                    if (mutexClient != null)
                    {
                        mutexClient.ReleaseMutex();
                        mutexClient.Close();
                    }
                }
            }

            // Null means this process did not become the primary instance, or server setup failed.
            return null;
        }

        private static IpcChannel CreateChannel(string portName)
        {
            // Only the current Windows user is authorised on the channel.
            using (var identity = WindowsIdentity.GetCurrent())
            {
                IDictionary properties = new Hashtable();
                properties["portName"] = portName;
                properties["authorizedGroup"] = identity.Name;

                // Low type filtering restricts what the server will deserialize.
                var serverProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
                return new IpcChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
            }
        }
    }
}
