namespace Lie.Client.Views
{
    /// <summary>
    /// The view of the AboutViewModel.
    /// </summary>
    public partial class AboutView
    {
        public AboutView()
        {
            this.InitializeComponent();
        }
    }
}
