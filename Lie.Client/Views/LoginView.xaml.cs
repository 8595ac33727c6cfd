using System.Windows;
using System.Windows.Controls;
using Lie.Client.ViewModels;

namespace Lie.Client.Views
{
    /// <summary>
    /// The view of the LoginViewModel; the password box offers no binding, so its password is
    /// handed over here.
    /// </summary>
    public partial class LoginView
    {
        public LoginView()
        {
            this.InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as LoginViewModel;
            if (viewModel != null)
            {
                viewModel.Password = ((PasswordBox)sender).Password;
            }
        }
    }
}
