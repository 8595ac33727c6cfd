/*
 * Implements the start page as a single shared instance that opens EPD documents from disk or from
 * the server. The recent-file list is read once, on first access to Instance, from an XML file in
 * the user's local application data folder. It is rewritten after every successful open from disk.
 * Both a disk open and a server download end in ShowDocument, which gives the document to the edit
 * page and navigates there. The server path is RefreshDownloadList, which fills DownloadList, then
 * DownloadAndOpen for a chosen entry. DownloadStatus tracks progress through both steps, and
 * DownloadStatusText is its localized form.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using Talsara.Localization;
    using Talsara.Serialization;
    using Talsara.Starter.Wpf.ViewModels.Base;
    using Talsara.UI.Commands;
    using Talsara.Wpf.Tools;
    using Lie.Client.Domain;
    using Lie.Client.OnlineServices;
    using Lie.Legacy;
    using Shared.Logging;
    using VeldaZo;
    using VeldaZo.Exceptions;

    /// <summary>
    /// The start page: opens EPD files for editing, from disk, from the recent files or from the
    /// user's EPDs on the server.
    /// </summary>
    public class HomeViewModel : PageViewModel
    {
        public const string PAGE_NAME = "Home";

        private const int MAX_RECENT_FILES = 10;

        /// <summary>
        /// Sits in the per-user local application data folder, so each user has their own list.
        /// </summary>
        private static readonly string _recentFilesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lie.Client", "RecentFiles.xml");

        private static HomeViewModel _instance;

        private ICommand openFileCommand;

        private ICommand openRecentFileCommand;

        private ICommand refreshDownloadListCommand;

        private ICommand downloadAndOpenCommand;

        private HomeViewModel()
        {
            // A missing or unreadable list file gives an empty collection instead of a failed
            // constructor.
            this.RecentFiles = new ObservableCollection<RecentFile>(LoadRecentFiles());
        }

        public static HomeViewModel Instance
        {
            get { return _instance ?? (_instance = new HomeViewModel()); }
        }

        /// <summary>
        /// The files opened last, the newest first.
        /// </summary>
        public ObservableCollection<RecentFile> RecentFiles { get; private set; }

        public IList<EpdDownloadListEntryPoco> DownloadList
        {
            get { return this.Get(() => this.DownloadList); }
            private set { this.SetAndRaisePropertyChanged(value, () => this.DownloadList); }
        }

        public DownloadEpdListStatusEnum DownloadStatus
        {
            get { return this.Get(() => this.DownloadStatus); }
            private set
            {
                this.SetAndRaisePropertyChanged(value, () => this.DownloadStatus);
                // DownloadStatusText is computed from DownloadStatus, so the setter must also
                // announce that it changed.
                this.OnPropertyChanged(() => this.DownloadStatusText);
            }
        }

        public string DownloadStatusText
        {
            // The key is the enum name appended to a prefix, for example
            // "DownloadEpdListStatusEnumDownloadingEpdList".
            get { return LocalizationHelper.GetLocalizedString("DownloadEpdListStatusEnum" + this.DownloadStatus); }
        }

        /// <summary>
        /// Why the last file could not be opened or the server not be reached; null otherwise.
        /// </summary>
        public string ErrorMessage
        {
            get { return this.Get(() => this.ErrorMessage); }
            private set { this.SetAndRaisePropertyChanged(value, () => this.ErrorMessage); }
        }

        public ICommand OpenFileCommand
        {
            // Each command is created on first access and then cached; the can-execute checks are
            // evaluated again on every query.
            get { return this.openFileCommand ?? (this.openFileCommand = new RelayCommand(this.OpenFile, () => this.Enabled)); }
        }

        public ICommand OpenRecentFileCommand
        {
            get { return this.openRecentFileCommand ?? (this.openRecentFileCommand = new RelayCommand<RecentFile>(r => this.OpenEpdFile(r.FileName), r => r != null && this.Enabled)); }
        }

        public ICommand RefreshDownloadListCommand
        {
            // The list comes from the server, so refreshing it requires a logged-in user as well
            // as an enabled page.
            get { return this.refreshDownloadListCommand ?? (this.refreshDownloadListCommand = new RelayCommand(this.RefreshDownloadList, () => this.Enabled && MainViewModel.Instance.IsLoggedIn)); }
        }

        public ICommand DownloadAndOpenCommand
        {
            get { return this.downloadAndOpenCommand ?? (this.downloadAndOpenCommand = new RelayCommand<EpdDownloadListEntryPoco>(this.DownloadAndOpen, e => e != null && this.Enabled && MainViewModel.Instance.IsLoggedIn)); }
        }

        /// <summary>
        /// Opens the file as the edit page's document, puts it first in the recent files and shows
        /// the edit page. False when the file could not be opened; the reason is shown on this page.
        /// </summary>
        public bool OpenEpdFile(string fileName)
        {
            // The previous error is cleared first, so a successful open leaves no stale message
            // behind.
            this.ErrorMessage = null;
            try
            {
                var document = EpdDocument.Open(fileName);
                // Adding the recent file also writes the list to disk; if that write throws, the
                // general catch reports the error and the document is not shown.
                this.AddRecentFile(fileName, document.Data.ProductName);
                ShowDocument(document);
                return true;
            }
            catch (NewerFileVersionException)
            {
                // A file from a newer format gets its own message and is not logged, unlike other
                // failures.
                this.ErrorMessage = LocalizationHelper.GetLocalizedString(() => Resources.HomeErrorMessageNewerFileVersion);
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.OnOpenEpdFileFailed(exception);
                this.ErrorMessage = exception.Message;
            }

            // A file given at the start fails before any page is shown.
            if (MainViewModel.Instance.CurrentPage != this)
            {
                MainViewModel.NavigateToHome();
            }
            return false;
        }

        internal override void OnLocalizationChanged()
        {
            // The status text is re-read in the new language before the base class handles the
            // change.
            this.OnPropertyChanged(() => this.DownloadStatusText);
            base.OnLocalizationChanged();
        }

        private static void ShowDocument(EpdDocument document)
        {
            // The document is assigned before navigating, so it is already in place when the edit
            // page is shown.
            EditViewModel.Instance.Document = document;
            MainViewModel.Instance.NavigateCommand.Execute(EditViewModel.PAGE_NAME);
        }

        private static IEnumerable<RecentFile> LoadRecentFiles()
        {
            try
            {
                // An absent file simply means there are no recent files yet.
                return File.Exists(_recentFilesPath)
                    ? FlexibleSerializer.ImportFrom<List<RecentFile>>(_recentFilesPath, SerializerType.DataContract)
                    : new List<RecentFile>();
            }
            catch (Exception exception)
            {
                // Any read or deserialization error is logged and treated as an empty list.
                ClientEventSource.Log.OnOpenRecentFailed(exception);
                return new List<RecentFile>();
            }
        }

        private void AddRecentFile(string fileName, string name)
        {
            // Using the full path, compared without regard to case, makes a relative and an
            // absolute name of the same file count as one entry.
            var fullName = Path.GetFullPath(fileName);
            foreach (var recentFile in this.RecentFiles.Where(r => string.Equals(r.FileName, fullName, StringComparison.OrdinalIgnoreCase)).ToArray())
            {
                this.RecentFiles.Remove(recentFile);
            }
            this.RecentFiles.Insert(0, new RecentFile { FileName = fullName, Name = name, LastOpened = DateTime.Now });
            // Opening a new file with 10 entries already listed gives 11, so the entry at index
            // 10, the oldest, is dropped. Reopening a listed file removes its old entry first, so
            // the count stays the same.
            while (this.RecentFiles.Count > MAX_RECENT_FILES)
            {
                this.RecentFiles.RemoveAt(MAX_RECENT_FILES);
            }

            // The folder may not exist before the first save; the whole list is then written
            // again.
            Directory.CreateDirectory(Path.GetDirectoryName(_recentFilesPath));
            FlexibleSerializer.ExportTo(this.RecentFiles.ToList(), _recentFilesPath, SerializerType.DataContract);
        }

        private void OpenFile()
        {
            var fileName = DialogHelper.GetOpenFilename("epd");
            // Does nothing when no file name comes back from the dialog.
            if (fileName != null)
            {
                this.OpenEpdFile(fileName);
            }
        }

        /// <summary>
        /// All exceptions are caught inside, since an async void method cannot pass them to a
        /// caller. The status goes from DownloadingEpdList to ListDownloadComplete, or back to
        /// NoDownloadRequested on failure. A failure leaves the previous DownloadList in place.
        /// </summary>
        private async void RefreshDownloadList()
        {
            this.ErrorMessage = null;
            this.DownloadStatus = DownloadEpdListStatusEnum.DownloadingEpdList;
            try
            {
                this.DownloadList = await LoginService.Instance.GetDownloadListAsync();
                this.DownloadStatus = DownloadEpdListStatusEnum.ListDownloadComplete;
            }
            catch (Exception exception)
            {
                // No EPD yet: the list itself could not be loaded.
                ClientEventSource.Log.LoadServerEpdFailed(0, exception);
                this.ErrorMessage = LocalizationHelper.GetLocalizedString(() => Resources.UnknownServerError);
                this.DownloadStatus = DownloadEpdListStatusEnum.NoDownloadRequested;
            }
        }

        /// <summary>
        /// A downloaded document has no file yet; it is saved under a name the user picks.
        /// </summary>
        private async void DownloadAndOpen(EpdDownloadListEntryPoco entry)
        {
            this.ErrorMessage = null;
            // Status goes from DownloadingSingleFile to OpenSingleFile once the bytes have
            // arrived.
            this.DownloadStatus = DownloadEpdListStatusEnum.DownloadingSingleFile;
            try
            {
                var bytes = await LoginService.Instance.DownloadEpdFileAsync(entry.Id);
                this.DownloadStatus = DownloadEpdListStatusEnum.OpenSingleFile;
                // The document is built straight from the downloaded bytes, so no recent-file
                // entry is added.
                ShowDocument(new EpdDocument(EpdDocumentContainer.FromBytes(bytes)));
            }
            catch (NewerFileVersionException)
            {
                this.ErrorMessage = LocalizationHelper.GetLocalizedString(() => Resources.HomeErrorMessageNewerFileVersion);
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.LoadServerEpdFailed(entry.Id, exception);
                this.ErrorMessage = LocalizationHelper.GetLocalizedString(() => Resources.UnknownServerError);
            }
            // Reached after both success and failure, because every exception is caught above;
            // this puts the list view back in its completed state.
            this.DownloadStatus = DownloadEpdListStatusEnum.ListDownloadComplete;
        }
    }
}
