/*
 * Shows the signed-in user's name and login time in an overlay dialog. It also offers a logout
 * that clears the session and the stored auto-login data before closing the overlay.
 */
using System.Linq.Expressions;
using System.Windows.Input;
using Talsara.Localization;
using Talsara.UI;
using Talsara.UI.Commands;
using Lie.Client.OnlineServices;
using Lie.Client.Properties;

namespace Lie.Client.ViewModels
{
    public class UserProfileViewModel : OverlayDialogViewModel
    { 
        #region Constructors

        public UserProfileViewModel()
        {
            Title = LocalizationHelper.GetLocalizedString(() => Resources.DialogUserProfileTitle);
            DialogOptions = DialogOptions.NoYesCommands;
        }

        #endregion

        #region Commands

        public ICommand LogoutCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }

                // Returns null once the view model is disposed. Otherwise the command is created
                // on first read and reused, and it runs only while Enabled is true.
                return logoutCommand ?? (logoutCommand = new RelayCommand(Logout, () => Enabled));
            }
        }

        #endregion

        #region Public Properties

        public static string LoggedInAs => Authentication.AuthenticatedUserName;

        public static System.DateTime LoggedInInUTCAt { get; set; }
        /// <summary>
        /// The stored UTC time is converted to local time and formatted as day.month.year, a dash,
        /// then 24-hour hours and minutes.
        /// </summary>
        public static string LoggedInSince => LoggedInInUTCAt.ToLocalTime().ToString("dd.MM.yyyy - HH:mm");

        #endregion
        
        #region Private Methods
        private void Logout()
        {
            MainViewModel.Instance.IsLoggedIn = false;
            MainViewModel.Instance.LoggedInFullname = null;
            Authentication.ClearLoginData();
            // Each auto-login setting is reset to an empty GUID, null or a default DateTime, and
            // the settings are then saved.
            Settings.Default.AutoLoginUserId = System.Guid.Empty;
            Settings.Default.AutoLoginPasswordEncrypted = null;
            Settings.Default.AutoLoginUsername = null;
            Settings.Default.AutoLoginFirstname = null;
            Settings.Default.AutoLoginLastname = null;
            Settings.Default.AutoLoginLoggedInInUTCAt = new System.DateTime();
            Settings.Default.Save();
            
            OnCloseOverlayRequested();
        }
        #endregion

        #region Fields

        private ICommand logoutCommand;
        #endregion
    }
}
