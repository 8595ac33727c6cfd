/*
 * Holds the main window's login state and commands as a single shared instance. Building it first
 * restores any stored auto-login into the static Authentication values and the user profile's
 * login time, then registers the home, edit and about pages. The login dialog later writes
 * IsLoggedIn and LoggedInFullname through Instance, which flips which of the login and profile
 * commands can run. The static navigation helpers also go through Instance.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Talsara.Security;
    using Talsara.UI;
    using Talsara.UI.Commands;
    using Lie.Client.OnlineServices;
    using Lie.Client.Properties;
    using Lie.Client.ViewModels.Base;

    /// <summary>
    /// The main window's view model: the pages, the login state and the overlays.
    /// </summary>
    public class MainViewModel : MainViewModelBase
    {
        /// <summary>
        /// Set on the first read of Instance; every later read returns the same object.
        /// </summary>
        private static MainViewModel _instance;

        /// <summary>
        /// The commands are built once and cached, so every binding gets the same command object.
        /// </summary>
        private ICommand navigateBackCommand;

        private ICommand loginCommand;

        private ICommand userProfileCommand;

        private MainViewModel()
        {
            // Runs before the pages are added, so the login state and the Authentication values
            // are already set when the fixed pages are registered.
            this.RestoreAutoLogin();
            this.AddFixedPage(HomeViewModel.PAGE_NAME, HomeViewModel.Instance);
            this.AddFixedPage(EditViewModel.PAGE_NAME, EditViewModel.Instance);
            this.AddFixedPage(AboutViewModel.PAGE_NAME, new AboutViewModel());
        }

        /// <summary>
        /// Built on first use; App builds it on the UI thread before the main window.
        /// </summary>
        public static MainViewModel Instance
        {
            get { return _instance ?? (_instance = new MainViewModel()); }
        }

        public bool IsLoggedIn
        {
            get { return this.Get(() => this.IsLoggedIn); }
            set { this.SetAndRaisePropertyChanged(value, () => this.IsLoggedIn); }
        }

        public string LoggedInFullname
        {
            get { return this.Get(() => this.LoggedInFullname); }
            set { this.SetAndRaisePropertyChanged(value, () => this.LoggedInFullname); }
        }

        public ICommand NavigateBackCommand
        {
            get { return this.navigateBackCommand ?? (this.navigateBackCommand = new RelayCommand(NavigateBack, () => this.Enabled)); }
        }

        public ICommand LoginCommand
        {
            // Runs only while Enabled and logged out; the profile command below needs Enabled and
            // logged in. Each run shows a new dialog view model.
            get { return this.loginCommand ?? (this.loginCommand = new RelayCommand(() => this.ShowOverlay(new LoginViewModel()), () => this.Enabled && !this.IsLoggedIn)); }
        }

        public ICommand UserProfileCommand
        {
            get { return this.userProfileCommand ?? (this.userProfileCommand = new RelayCommand(() => this.ShowOverlay(new UserProfileViewModel()), () => this.Enabled && this.IsLoggedIn)); }
        }

        /// <summary>
        /// Reaching Instance here builds the view model if nothing has built it yet.
        /// </summary>
        public static void NavigateToHome()
        {
            Instance.NavigateToInternal(HomeViewModel.PAGE_NAME);
        }

        public static void NavigateBack()
        {
            Instance.NavigateBackInternal();
        }

        public Task ShowOverlay(OverlayDialogViewModel viewModel)
        {
            return this.ShowOverlayAsync(viewModel);
        }

        /// <summary>
        /// True when the window may close; asks first when the current page holds unsaved changes.
        /// </summary>
        public Task<bool> OnWindowClosingWithNoChangeTracking()
        {
            return this.OnWindowClosing();
        }

        /// <summary>
        /// Takes over the login stored by the login dialog's AutoLogin; the password is kept
        /// encrypted with the user's id.
        /// </summary>
        private void RestoreAutoLogin()
        {
            var settings = Settings.Default;
            // A stored user id of Guid.Empty or an empty encrypted password counts as no stored
            // login, and nothing is changed.
            if (settings.AutoLoginUserId == Guid.Empty || string.IsNullOrEmpty(settings.AutoLoginPasswordEncrypted))
            {
                return;
            }

            Authentication.AuthenticatedUserId = settings.AutoLoginUserId;
            Authentication.AuthenticatedUserName = settings.AutoLoginUsername;
            // The key is the stored id as a string, the same key LoginViewModel encrypts with, so
            // the id and the password must come from the same save.
            Authentication.AuthenticatedPassword = Cryptor.Decrypt(settings.AutoLoginPasswordEncrypted, settings.AutoLoginUserId.ToString());
            UserProfileViewModel.LoggedInInUTCAt = settings.AutoLoginLoggedInInUTCAt;
            // Same "first last" form as the login dialog uses, e.g. "Ann Lee".
            this.LoggedInFullname = string.Format("{0} {1}", settings.AutoLoginFirstname, settings.AutoLoginLastname);
            this.IsLoggedIn = true;
        }
    }
}
