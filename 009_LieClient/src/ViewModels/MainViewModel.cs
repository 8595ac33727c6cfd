namespace Lie.Client.ViewModels
{
    using System.Threading.Tasks;
    using Talsara.UI;
    using Lie.Client.ViewModels.Base;

    /// <summary>
    /// The main window's view model: the pages, the login state and the overlays.
    /// </summary>
    public class MainViewModel : MainViewModelBase
    {
        private static MainViewModel _instance;

        private MainViewModel()
        {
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
    }
}
