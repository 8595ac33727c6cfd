namespace Lie.Client.ViewModels
{
    using System;
    using Talsara.Starter.Wpf.ViewModels.Base;
    using Lie.Client.Domain;
    using Shared.Logging;

    /// <summary>
    /// The start page: opens EPD files for editing.
    /// </summary>
    public class HomeViewModel : PageViewModel
    {
        public const string PAGE_NAME = "Home";

        private static HomeViewModel _instance;

        public static HomeViewModel Instance
        {
            get { return _instance ?? (_instance = new HomeViewModel()); }
        }

        /// <summary>
        /// Opens the file as the edit page's document and shows the edit page. False when the file
        /// could not be opened; the failure is logged.
        /// </summary>
        public bool OpenEpdFile(string fileName)
        {
            try
            {
                EditViewModel.Instance.Document = EpdDocument.Open(fileName);
                MainViewModel.Instance.NavigateCommand.Execute(EditViewModel.PAGE_NAME);
                return true;
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.OnOpenEpdFileFailed(exception);
                return false;
            }
        }
    }
}
