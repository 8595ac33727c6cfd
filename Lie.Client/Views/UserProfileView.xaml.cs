namespace Lie.Client.Views
{
    /// <summary>
    /// The view of the UserProfileViewModel.
    /// </summary>
    public partial class UserProfileView
    {
        public UserProfileView()
        {
            this.InitializeComponent();
        }
    }
}
