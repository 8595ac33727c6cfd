/*
 * Drives the client's login flow by handing a server answer straight to the login view model's
 * credential callback, then checks the main view model, the saved settings and the static
 * Authentication state. Login state lives in static Authentication members and in
 * Settings.Default, so each test first resets the settings and builds a fresh main view model. The
 * LocalizationHelper collection keeps these tests from running in parallel with the other tests in
 * that collection.
 */
using System;
using Lie.Client.OnlineServices;
using Lie.Client.Properties;
using Lie.Client.ViewModels;
using Talsara.UI;
using VeldaZo;
using Xunit;

namespace Lie.Tests.LieClient
{
    /// <summary>
    /// The login dialog hands the credentials to LoginService.CheckCredentialsAsync, whose proxy
    /// cannot be built under Mono (WSHttpBinding from configuration); the server's answer is
    /// therefore given to the dialog's callback directly, as the service does.
    /// </summary>
    [Collection("LocalizationHelper")]
    public class ShellLoginTests
    {
        [Fact]
        public void GoodCredentialsLogInAndAreKeptForTheNextStartUntilLogout()
        {
            Settings.Default.Reset();
            var main = Shell.NewMainViewModel();
            var id = Guid.NewGuid();
            var login = new LoginViewModel { Username = "anna", Password = "anna", AutoLogin = true };
            // Ok never runs here, so Authentication is filled by hand the way Ok would have left
            // it before the server call.
            Authentication.AuthenticatedUserName = "anna";
            Authentication.AuthenticatedPassword = "anna";

            // The server's answer to CheckCredentials with the credentials the dialog's Ok put into Authentication.
            login.OnCredentialsChecked(new UserPoco { Id = id, Firstname = "Anna", Lastname = "Berg", Role = "Author" }, null);

            Assert.True(main.IsLoggedIn);
            Assert.Equal("Anna Berg", main.LoggedInFullname);
            Assert.Equal(DialogResult.Ok, login.DialogResult);
            // Reload rereads the persisted values, so the asserts below check what was saved and
            // not only what is in memory; the stored password must not be the plain text.
            Settings.Default.Reload();
            Assert.Equal(id, Settings.Default.AutoLoginUserId);
            Assert.NotEqual("anna", Settings.Default.AutoLoginPasswordEncrypted);

            // Clearing the in-memory login and building a new main view model imitates the next
            // start: the auto-login restored from the settings must bring back the user name, the
            // password and the id.
            Authentication.ClearLoginData();
            main = Shell.NewMainViewModel();
            Assert.True(main.IsLoggedIn);
            Assert.Equal("Anna Berg", main.LoggedInFullname);
            Assert.Equal("anna", UserProfileViewModel.LoggedInAs);
            Assert.Equal("anna", Authentication.AuthenticatedPassword);
            Assert.Equal(id, Authentication.AuthenticatedUserId);

            // Logout must clear both the live login and the saved auto-login, which is why a later
            // start stays logged out.
            new UserProfileViewModel().LogoutCommand.Execute(null);
            Assert.False(main.IsLoggedIn);
            Assert.Null(Authentication.AuthenticatedUserName);
            Assert.False(Shell.NewMainViewModel().IsLoggedIn);
        }

        [Fact]
        public void AWrongPasswordGivesTheFailureMessageAndStaysLoggedOut()
        {
            Settings.Default.Reset();
            var main = Shell.NewMainViewModel();
            var login = new LoginViewModel { Username = "anna" };

            // Ok without a password stops at a local check and leaves a prompt in Message.
            login.OkCommand.Execute(null);
            Assert.Equal("Please enter your password.", login.Message);

            login.Password = "wrong";
            login.AutoLogin = true;
            // A null user is the server's answer to wrong credentials; AutoLogin is set beforehand
            // so the test can show it is not saved on failure, and AutoLoginUserId stays
            // Guid.Empty after Reload.
            login.OnCredentialsChecked(null, null);

            Assert.Equal("Login failed: the user name or the password is not correct.", login.Message);
            Assert.False(main.IsLoggedIn);
            Assert.Null(Authentication.AuthenticatedUserName);
            Assert.Equal(DialogResult.None, login.DialogResult);
            Settings.Default.Reload();
            Assert.Equal(Guid.Empty, Settings.Default.AutoLoginUserId);
        }
    }
}
