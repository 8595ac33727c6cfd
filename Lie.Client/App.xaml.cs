/*
 * Sets up and runs the WPF client process: the startup override wires dependency injection, global
 * exception handlers and event-source logging, then creates the main window, preloads referenced
 * assemblies in the background, applies the Aspose.Words license and opens either a file given on
 * the command line or the home view. Unhandled exceptions from the dispatcher, the AppDomain and
 * unobserved tasks all funnel into one handler that logs them and shows an error overlay on the
 * main view model. Session end and application exit both log a shutdown and detach the log
 * listener from its sources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Aspose.Words;
using Talsara;
using Talsara.Animations;
using Talsara.Animations.Core;
using Talsara.Localization;
using Talsara.Logging.Extensions;
using Talsara.Tools;
using Talsara.Update;
using Talsara.Wpf;
using Talsara.Wpf.Extensions;
using Lie.Client.Annotations;
using Lie.Client.Properties;
using Lie.Client.Tools;
using Lie.Client.ViewModels;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Ninject;
using Shared.Logging;
using Shared.Logging.Extensions;
using Shared.Logging.Formatter;
using DispatcherExtensions = Talsara.Wpf.Extensions.DispatcherExtensions;

namespace Lie.Client
{
    /// <summary>
    /// Interaktionslogik für App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Receives only error-level events from two sources and forwards them to Loggr; it stays
        /// null unless the LogToLoggr setting is on.
        /// </summary>
        private ObservableEventListener loggrListener;

        /// <summary>
        /// Main log listener created in SetupLogging; OnShutDown checks it for null because
        /// shutdown can be reached before logging was set up.
        /// </summary>
        private ObservableEventListener logListener;

        public static bool IsDebug
        {
            get { return false; }
        }

        public string Version
        {
            get
            {
                Assembly assembly = Assembly.GetEntryAssembly();
                string version = assembly.GetName().Version.ToString();

                DateTime lastChangeTime = File.GetCreationTimeUtc(assembly.Location);


                return string.Format(CultureInfo.InvariantCulture,
                    "Version {0}.{1:yy}{2:MM}{3:dd}", version,
                    lastChangeTime.Date, lastChangeTime.Date, lastChangeTime.Date);
            }
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // Marking the exception handled keeps the dispatcher, and so the application, running
            // after the error overlay is shown.
            e.Handled = true;
            HandleException(e.Exception);
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            // Exit and SessionEnding both end up here, so a shutdown may be logged more than once.
            OnShutDown("CurrentExit");
        }

        private void CurrentDomainAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Every newly loaded assembly triggers a walk of its own references; any failure here
            // is swallowed so an assembly load is never broken by this handler.
            try
            {
                ForceLoadAll(args.LoadedAssembly);
            }
            catch (Exception)
            {
            }
        }

        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // ExceptionObject may not be an Exception, in which case null is passed on;
            // HandleException then fails inside its try and logs that failure instead of showing
            // an overlay.
            HandleException(e.ExceptionObject as Exception);
        }

        private void CurrentSessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            OnShutDown(e.ReasonSessionEnding.ToString());
        }

        private void DisableCertificateChecks()
        {
            if (IsDebug)
            {
                ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
            }
        }

        private void ForceLoadAll(Assembly assembly)
        {
            ForceLoadAll(assembly, new HashSet<Assembly>());
        }

        /// <summary>
        /// Recursively loads every assembly reachable through references, depth first; the shared
        /// set stops revisiting and so breaks reference cycles.
        /// </summary>
        private void ForceLoadAll(Assembly assembly, HashSet<Assembly> loadedAssmblies)
        {
            if (!loadedAssmblies.Add(assembly))
            {
                return;
            }
            foreach (var referencedAssembly in assembly.GetReferencedAssemblies())
            {
                try
                {
                    var referencedHandle = Assembly.Load(referencedAssembly);
                    // Assemblies from the global assembly cache are loaded but their references
                    // are not walked.
                    if (referencedHandle.GlobalAssemblyCache)
                    {
                        continue;
                    }
                    ForceLoadAll(referencedHandle, loadedAssmblies);
                }
                catch (FileLoadException)
                {
                }
            }
        }

        private static void HandleException(Exception exception)
        {
            // Runs on the UI thread because the error overlay is a view-model change bound to the
            // window.
            DispatcherExtensions.DispatcherInvoke(() =>
            {
                try
                {
                    ClientEventSource.Log.UnhandledException("Unhandled exception!", exception);
                    string message = LocalizationHelper.GetLocalizedString(() => Lie.Client.Resources.ExceptionMessageUnhandledException);
                    MainViewModel.Instance.ShowOverlay(new Talsara.Starter.Wpf.Dialogs.ErrorViewModel(message, exception.GetBaseException()));
                }
                catch (Exception innerException)
                {
                    ClientEventSource.Log.UnhandledException("Unhandled exception while showing an exception!", innerException);
                }
            });
        }

        private Task InitApplicationDependenciesAsync()
        {
            // Subscribed before the background walk starts, so assemblies loaded by the walk
            // itself also get their references walked, each with a fresh visited set.
            AppDomain.CurrentDomain.AssemblyLoad += CurrentDomainAssemblyLoad;
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        ForceLoadAll(assembly);
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        private void OnShutDown(string reason)
        {
            ClientEventSource.Log.Shutdown(reason);
            if (logListener != null)
            {
                logListener.DisableEvents(ClientEventSource.Log);
                logListener.DisableEvents(TalsaraWpfEventSource.Log);
            }
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            // Injection modules are loaded first because the later setup and the view models may
            // resolve services from the kernel.
            SetupDependencyInjection();
            SetupExceptionHandling();
            SetupLogging();

            // Feeds every WPF render frame with local and UTC time to the animation cycle
            // controller.
            CompositionTarget.Rendering += (sender, args) => CompositionTargetRenderingCycleController.OnCompositionTargetRendering(DateTime.Now, DateTime.UtcNow);


            // Makes bindings and formatting in all elements use the current culture instead of the
            // WPF default language.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            LocalizationHelper.DictionaryName = "Lie.Client.Resources";

            DataWrapper.DetectionMode = DataWrapper.DirtyDetectionMode.ByEventNotification;
            DataWrapper.CloningMode = DataWrapper.DataCloningMode.Deep;
            Talsara.Wpf.Behaviors.DesignModeTool.IsApplicationRunning = true;


            DisableCertificateChecks();

            // The window is created and assigned before the await but only shown after assembly
            // preloading and licensing have finished.
            MainViewModel mv = MainViewModel.Instance;
            var window = new MainWindow { DataContext = mv };
            Current.MainWindow = window;

            await this.InitApplicationDependenciesAsync();
            GarbageCollectorHelper.Start();

            new License().SetLicense("Aspose.Words.lic");
            Current.MainWindow.Show();

            // Wenn die Exe mit einer Datei als Argument aufgerufen wurde, dann diese Datei laden
            if (e.Args.Any())
            {
                HomeViewModel.Instance.OpenEpdFile(e.Args.FirstOrDefault());
            } else
            {
                MainViewModel.NavigateToHome();
            }

            // Kontakte aktualisieren
            ContactManager.Instance.RefreshCommand.Execute(null);
        }

        private static void SetupDependencyInjection()
        {
            Injection.Kernel.Load(new Talsara.Wpf.Module());
            Injection.Kernel.Load(new Talsara.Localization.Module());
        }

        private void SetupExceptionHandling()
        {
            TaskScheduler.UnobservedTaskException += TaskSchedulerUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        }

        private void SetupLogging()
        {
            Current.SessionEnding += CurrentSessionEnding;
            Current.Exit += Current_Exit;

            EventLevel eventLevel;
            // Parsing is case-insensitive; an unknown or empty setting falls back to LogAlways,
            // which EventSource treats as no level filter, so all events are enabled.
            if (!Enum.TryParse(Settings.Default.LogLevel, true, out eventLevel))
            {
                eventLevel = EventLevel.LogAlways;
            }
        logListener = new ObservableEventListener();
            logListener.EnableEvents(ClientEventSource.Log, eventLevel);
            logListener.EnableEvents(TalsaraWpfEventSource.Log, eventLevel);
            logListener.EnableEvents(TalsaraUpdateEventSource.Log, eventLevel);


            if (Settings.Default.LogToConsole)
            {
                logListener.LogToConsole(new ConsoleTextFormatter());
            }

            if (!string.IsNullOrWhiteSpace(Settings.Default.LoggingFile))
            {
                // The setting is used as a format string with the current local time as argument
                // 0, so a pattern such as "log-{0:yyyyMMdd}.txt" gives one file name per day.
                string fileName = string.Format(CultureInfo.InvariantCulture,Settings.Default.LoggingFile, DateTime.Now);
                logListener.LogToRollingFlatFile(fileName);    
            }
            if (Settings.Default.LogToLoggr)
            {
                loggrListener = new ObservableEventListener();
                loggrListener.EnableEvents(ClientEventSource.Log, EventLevel.Error);
                loggrListener.EnableEvents(TalsaraWpfEventSource.Log, EventLevel.Error);
                loggrListener.LogToLoggr();
            }
        // Logged after the listeners are attached so the startup event reaches them.
        ClientEventSource.Log.Startup();
        }

        private void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Exception exception = e.Exception.GetBaseException();
            // Marking the exception observed stops the runtime from escalating it further; the
            // base exception is reported instead of the AggregateException wrapper.
            e.SetObserved();
            HandleException(exception);
        }

        private bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain,
        SslPolicyErrors error)
        {
            if (!IsDebug)
            {
                throw new InvalidOperationException("Certificate trust cannot be disabled for production release!");
            }
            if (error == SslPolicyErrors.None)
            {
                return true;
            }
            string certificateHash = certificate.GetCertHashString();
            if (certificateHash == "E95CD7B555780D8D5533033689F858D5CB30D0CE")
            {
                return true;
            }
            return false;
        }
    }
}
