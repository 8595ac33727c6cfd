using System;
using Talsara.Localization;
using Talsara.Security;
using Talsara.UI;
using Lie.Client.OnlineServices;
using Lie.Client.Properties;
using Shared.Logging;
using VeldaZo;

namespace Lie.Client.ViewModels
{
    /// <summary>
    /// Dialog that logs the user in: the server checks the user name and password, and the
    /// program then counts as logged in; with AutoLogin the login is stored for the next start.
    /// </summary>
    public class LoginViewModel : OverlayDialogViewModel
    {
        #region Constructors

        public LoginViewModel()
        {
            Title = LocalizationHelper.GetLocalizedString(() => Resources.DialogTitleLogin);
            DialogOptions = DialogOptions.OkCancel;
            Message = LocalizationHelper.GetLocalizedString(() => Resources.TextLoginEnterCredentials);
        }

        #endregion

        #region Public Properties

        public string Username
        {
            get { return Get<string>(); }
            set { SetAndRaisePropertyChanged(value); }
        }

        /// <summary>
        /// Set by the view from its password box, which offers no binding.
        /// </summary>
        public string Password
        {
            get { return Get<string>(); }
            set { SetAndRaisePropertyChanged(value); }
        }

        public bool AutoLogin
        {
            get { return Get<bool>(); }
            set { SetAndRaisePropertyChanged(value); }
        }

        public string Message
        {
            get { return Get<string>(); }
            set { SetAndRaisePropertyChanged(value); }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The credentials go to the server as the ones every later call sends; the dialog stays
        /// disabled until the answer has come.
        /// </summary>
        protected override void OkCommandExecute()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageLoginUsernameMissing);
                return;
            }
            if (string.IsNullOrEmpty(Password))
            {
                Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageLoginPasswordMissing);
                return;
            }

            Enabled = false;
            Authentication.AuthenticatedUserName = Username;
            Authentication.AuthenticatedPassword = Password;
            try
            {
                LoginService.Instance.CheckCredentialsAsync(OnCredentialsChecked);
            }
            catch (Exception exception)
            {
                OnCredentialsChecked(null, exception);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The server's answer: the user, or null for a wrong user name or password.
        /// </summary>
        internal void OnCredentialsChecked(UserPoco user, Exception error)
        {
            Enabled = true;
            if (user == null)
            {
                if (error != null)
                {
                    ClientEventSource.Log.LoginFailed(error);
                }
                Authentication.ClearLoginData();
                Message = error == null
                    ? LocalizationHelper.GetLocalizedString(() => Resources.MessageLoginCredentialsIncorrect)
                    : LocalizationHelper.GetLocalizedString(() => Resources.UnknownServerError);
                return;
            }

            Authentication.AuthenticatedUserId = user.Id;
            Authentication.AuthenticatedRole = user.Role;
            UserProfileViewModel.LoggedInInUTCAt = DateTime.UtcNow;
            MainViewModel.Instance.LoggedInFullname = string.Format("{0} {1}", user.Firstname, user.Lastname);
            MainViewModel.Instance.IsLoggedIn = true;

            if (AutoLogin)
            {
                // The password is kept encrypted with the user's id, which MainViewModel reads back
                // at the next start.
                Settings.Default.AutoLoginUserId = user.Id;
                Settings.Default.AutoLoginUsername = Username;
                Settings.Default.AutoLoginPasswordEncrypted = Cryptor.Encrypt(Password, user.Id.ToString());
                Settings.Default.AutoLoginFirstname = user.Firstname;
                Settings.Default.AutoLoginLastname = user.Lastname;
                Settings.Default.AutoLoginLoggedInInUTCAt = UserProfileViewModel.LoggedInInUTCAt;
                Settings.Default.Save();
            }

            base.OkCommandExecute();
        }

        #endregion
    }
}
