/*
 * Hosts the application's single main window and manages a stack of overlay dialogs requested by
 * the main view model. A request closes whatever overlay is visible, is added to the list and is
 * shown; when its view model asks to close, the request is removed and the most recently added
 * remaining request is shown again. A polling flag makes show and hide calls wait for each other,
 * and all dialog work is checked to run on the UI thread. The window also forwards Escape to the
 * view model, starts the update check once loaded, and asks the view model before closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Talsara;
using Talsara.Extensions;
using Talsara.Localization;
using Talsara.Starter.Wpf.Controls;
using Talsara.UI;
using Talsara.UI.Events;
using Talsara.Update;
using Talsara.Wpf.Extensions;
using JetBrains.Annotations;
using Lie.Client.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using Shared.Logging;
using DispatcherExtensions = Talsara.Wpf.Extensions.DispatcherExtensions;

namespace Lie.Client
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Starts signaled; ShowMessage waits on it before showing a message box and sets it again
        /// afterwards.
        /// </summary>
        private static readonly ManualResetEvent _signal = new ManualResetEvent(true);

        /// <summary>
        /// Pending overlay requests in the order added; the last entry is the one reshown when the
        /// current overlay closes.
        /// </summary>
        private readonly List<OverlayRequest> requests = new List<OverlayRequest>();

        private BaseMetroDialog currentOverlayDialog;

        /// <summary>
        /// Set while a dialog is being shown or hidden; other show or hide calls poll it every 100
        /// ms until it clears.
        /// </summary>
        private bool lockOverlay;

        #endregion

        #region Constructors and Destructors

        public MainWindow()
        {
            InitializeComponent();
           

            Loaded += MainWindow_Loaded;
            KeyDown += HandleKeyDown;
            Closing += OnMainWindowClosing;

            this.Title = LocalizationHelper.GetLocalizedString("WindowTitle");
            // Only one MainWindow may be constructed per process; a second construction throws
            // after its handlers are already attached.
            if (_instance != null)
            {
                throw new InvalidOperationException("Es darf nur ein MainWindow geben!");
            }
            _instance = this;
        }

        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        private static MainWindow _instance;

        public static MainWindow Instance
        {
            get { return _instance; }
        }



        public BaseMetroDialog CurrentOverlayDialog
        {
            get { return this.currentOverlayDialog; }
            private set
            {
                if (Equals(this.currentOverlayDialog, value))
                {
                    return;
                }
                this.currentOverlayDialog = value;
                this.OnPropertyChanged();
            }
        }

        

        public MainViewModel ViewModel
        {
            get { return DataContext as MainViewModel; }
        }

        #endregion


        #region Methods
        internal async Task ShowMessage(string caption, string message)
        {

            _signal.WaitOne(); 

            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = LocalizationHelper.GetLocalizedString("LabelOk"),
                ColorScheme = MetroDialogColorScheme.Theme,
            };

            // Dispatcher.Invoke returns the lambda's Task, so awaiting it waits until the message
            // dialog has been dismissed.
            await Application.Current.Dispatcher.Invoke(async () => {
                await DialogManager.ShowMessageAsync(this, caption, message, MessageDialogStyle.Affirmative, mySettings); 
            });


            _signal.Set(); 
        }


        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A new request first closes the visible overlay; the closed request stays in the list and
        /// comes back once the new one is closed.
        /// </summary>
        private async void Add(OverlayRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            await this.CloseCurrentOverlay();
            this.requests.Add(request);
            request.ViewModel.CloseOverlayRequested += this.HandleCloseOverlayRequested;
            await this.Show(request);
        }

        private async void CheckForOtherDialogs()
        {
            // Nothing to show when the list is empty, and nothing to do while another overlay is
            // still on screen.
            if (!this.requests.Any())
            {
                return;
            }
            if (this.CurrentOverlayDialog != null)
            {
                return;
            }
            var request = this.requests.Last();
            await this.Show(request);
        }

        private async Task CloseCurrentDialogInternal()
        {
            if (this.CurrentOverlayDialog == null)
            {
                return;
            }
            // Throws when called off the UI thread; callers dispatch before reaching here.
            this.Dispatcher.VerifyAccess();
            try
            {
                await this.HideMetroDialogAsync(this.CurrentOverlayDialog);
                this.CurrentOverlayDialog = null;
            }
            catch (Exception exception)
            {
                // On failure the dialog reference is kept, so the window still counts the overlay
                // as open.
                ClientEventSource.Log.CloseCurrentOverlayFailed(exception);
            }
        }

        private async Task CloseCurrentOverlay()
        {
            if (this.CurrentOverlayDialog == null)
            {
                return;
            }
            while (this.lockOverlay)
            {
                await Task.Delay(100);
            }
            this.lockOverlay = true;
            if (this.Dispatcher.CheckAccess())
            {
                await this.CloseCurrentDialogInternal();
                this.lockOverlay = false;
            }
            else
            {
                // The async lambda is cast to Action, so the awaited dispatcher operation ends at
                // the lambda's first await, before the dialog has finished hiding; the lock is
                // cleared only when hiding completes.
                await this.Dispatcher.BeginInvoke((Action)(async () =>
                {
                    await this.CloseCurrentDialogInternal();
                    this.lockOverlay = false;
                }));
            }
        }

        private async void HandleCloseOverlayRequested(object sender, EventArgs e)
        {
            var vm = sender as OverlayDialogViewModel;
            if (vm == null)
            {
                throw new InvalidOperationException("Overlay viewmodels must be of type OverlayDialogViewModel!");
            }
            vm.CloseOverlayRequested -= this.HandleCloseOverlayRequested;
            // SingleOrDefault throws if two requests share the same view model, so each view model
            // must be requested at most once at a time.
            var request = this.requests.SingleOrDefault(a => a.ViewModel == vm);
            if (request == null)
            {
                return;
            }
            this.requests.Remove(request);
            await DispatcherExtensions.DispatcherInvoke(async () =>
            {
                if (this.CurrentOverlayDialog == null || this.CurrentOverlayDialog.DataContext != vm)
                {
                    return;
                }
                // A dialog already on screen can be hidden directly.
                if (this.CurrentOverlayDialog.IsVisible)
                {
                    await this.CloseCurrentOverlay();
                }
                else
                {
                    // The dialog is still appearing, so a background task polls every 100 ms until
                    // it becomes visible or another dialog replaces it, and only then closes it if
                    // it is still current.
                    var dialog = this.CurrentOverlayDialog;
                    await Task.Factory.StartNew(() =>
                    {
                        while (DispatcherExtensions.DispatcherInvoke(() => this.CurrentOverlayDialog == dialog && !dialog.IsVisible))
                        {
                            Thread.Sleep(100);
                        }
                    });
                    if (this.CurrentOverlayDialog == dialog)
                    {
                        await this.CloseCurrentOverlay();
                    }
                }
            });
            // Shows the next remaining request, if any, after this one has gone.
            this.CheckForOtherDialogs();
        }

        private void HandleDialogRequests(object sender, OverlayRequestEventArgs e)
        {
            this.Add(e.Request);
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;
            if (key != Key.Escape)
            {
                return;
            }

            // While an overlay is open, Escape is not passed to the view model.
            bool isOverlayOpen = this.CurrentOverlayDialog != null;
            if (!isOverlayOpen)
            {
                this.ViewModel?.TryToEscape();
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes itself so that subscribing to dialog requests and the update check
            // happen only once.
            this.Loaded -= this.MainWindow_Loaded;
            this.ViewModel.DialogRequested += this.HandleDialogRequests;
            // The update check needs both the setting enabled and a non-blank installer info URL.
            if (Properties.Settings.Default.CheckForUpdates && !string.IsNullOrWhiteSpace(Properties.Settings.Default.InstallerUpdatesInfoUrl))
            {
                Updater.CheckForUpdates(Properties.Settings.Default.InstallerUpdatesInfoUrl);
            }
        }

        private async void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            // The close is always cancelled first, because the asynchronous check cannot hold the
            // window open; the content is disabled meanwhile to block input.
            e.Cancel = true; // Erst prüfen ob es geschlossen werden kann
            this.ContentHost.IsEnabled = false;
            bool canClose = false;
            try
            {
                canClose = await this.ViewModel.OnWindowClosingWithNoChangeTracking();
                if (!canClose)
                {
                    return;
                }
                // Unsubscribing lets the close triggered by Shutdown pass without running this
                // check again.
                this.Closing -= this.OnMainWindowClosing;
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.OnShutdownError(ex);
                // Any error during the check ends the application with exit code 1 instead of
                // keeping the window.
                Application.Current.Shutdown(exitCode: 1);
            }
            finally
            {
                // The content is enabled again only when the window stays open.
                if (!canClose)
                {
                    this.ContentHost.IsEnabled = true;
                }
            }
        }

        private async Task Show(OverlayRequest request)
        {
            if (this.CurrentOverlayDialog != null)
            {
                throw new InvalidOperationException("Overlay ist noch activ!");
            }
            this.Dispatcher.VerifyAccess();
            // The dialog is assigned before waiting on the lock, so other callers already see an
            // overlay as active; a view model without a title shows "No title!".
            this.CurrentOverlayDialog = new MetroDialog
            {
                Title = request.ViewModel.Title ?? "No title!",
                DataContext = request.ViewModel,
                HorizontalContentAlignment = HorizontalAlignment.Center
            };
            while (this.lockOverlay)
            {
                await Task.Delay(100);
            }
            this.lockOverlay = true;
            await this.ShowMetroDialogAsync(this.CurrentOverlayDialog);
            this.lockOverlay = false;
        }

        #endregion
    }
}
