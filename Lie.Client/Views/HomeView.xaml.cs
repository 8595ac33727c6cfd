namespace Lie.Client.Views
{
    /// <summary>
    /// The view of the HomeViewModel.
    /// </summary>
    public partial class HomeView
    {
        public HomeView()
        {
            this.InitializeComponent();
        }
    }
}
