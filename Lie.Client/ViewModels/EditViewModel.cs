/*
 * Holds the edit page's state for the one open EpdDocument and ties every page action to a command
 * whose can-execute check reads that document. Setting Document resets the conflicts, the upload
 * state and the user and attachment lists, disposes the previous document, and subscribes to the
 * new one so the tree choice is marked again on each new rendering. Upload packs the document and
 * reads the server's answer through OnEpdStored. Only on a conflict does it load the server copy,
 * fill Conflicts through CheckForConflicts and show the first entry; ShowConflict and
 * ResolveConflict then walk and shrink that list. User and attachment commands open dialogs whose
 * after-actions reload the lists from the server.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Security;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Talsara.Localization;
    using Talsara.Starter.Wpf.Dialogs;
    using Talsara.Starter.Wpf.ViewModels.Base;
    using Talsara.UI;
    using Talsara.UI.Commands;
    using Talsara.Wpf;
    using Talsara.Wpf.Tools;
    using VeldaZo;
    using VeldaZo.Enums;
    using VeldaZo.Exceptions;
    using VeldaZo.Objects;
    using Lie.Client.Domain;
    using Lie.Client.Domain.Base;
    using Lie.Client.OnlineServices;
    using Shared.Logging;

    /// <summary>
    /// The edit page of the open document: saving, the upload to the server with its conflicts,
    /// the status change, and the document's users and attachments on the server.
    /// </summary>
    public class EditViewModel : PageViewModel
    {
        public const string PAGE_NAME = "Edit";

        /// <summary>
        /// Created lazily by Instance; the private constructor makes that the only way to get an
        /// EditViewModel.
        /// </summary>
        private static EditViewModel _instance;

        /// <summary>
        /// The raw server entries behind DocumentUsers. EditDocumentUser looks the full record up
        /// here by UserId, so it must come from the same ShowDocumentUsers call as the rows. It
        /// starts empty and is never set to null.
        /// </summary>
        private IList<EpdAuthorisationListEntryPoco> authorisations = new EpdAuthorisationListEntryPoco[0];

        private EditViewModel()
        {
            // Shared can-execute checks. isOnServer needs a positive Epd2LanguageId and a
            // logged-in user; a document whose Epd2LanguageId is 0 or less gets no server actions.
            Func<bool> hasDocument = () => this.Document != null;
            Func<bool> isOnServer = () => this.Document != null && this.Document.Data.Epd2LanguageId > 0 && MainViewModel.Instance.IsLoggedIn;

            // Save is offered only once the document has a file name; a downloaded document has
            // none until Save As.
            this.SaveCommand = new RelayCommand(async () => await this.Save(this.Document.FileName), () => hasDocument() && this.Document.FileName != null);
            this.SaveAsCommand = new RelayCommand(this.SaveAs, hasDocument);
            // Disabled while UploadState is Progress, so a second click cannot start another
            // upload of the same document meanwhile.
            this.UploadCommand = new RelayCommand(async () => await this.Upload(), () => isOnServer() && this.UploadState != UploadEpdStateEnum.Progress);
            this.SendToVerificationCommand = new RelayCommand(() => this.ChangeStatus(EpdStatus.ToVerification), isOnServer);
            this.SendToApprovalCommand = new RelayCommand(() => this.ChangeStatus(EpdStatus.ToApproval), isOnServer);
            this.SendToReviewCommand = new RelayCommand(() => this.ChangeStatus(EpdStatus.ToReview), isOnServer);

            // Both conflict-stepping commands need at least one open conflict. ShowConflict wraps
            // round, so stepping forward from the last conflict lands on the first.
            this.ShowNextConflictCommand = new RelayCommand(() => this.ShowConflict(1), () => this.Conflicts.Any());
            this.ShowPreviousConflictCommand = new RelayCommand(() => this.ShowConflict(-1), () => this.Conflicts.Any());
            // The command parameter may be null, meaning the current conflict; ResolveConflict
            // applies the same fallback.
            this.AdoptServerVersionCommand = new RelayCommand<IMayHaveConflicts>(part => this.ResolveConflict(part, true), part => (part ?? this.CurrentConflict) != null);
            this.DiscardChangesCommand = new RelayCommand<IMayHaveConflicts>(part => this.ResolveConflict(part, false), part => (part ?? this.CurrentConflict) != null);

            this.UpdateDocumentUsersCommand = new RelayCommand(this.LoadDocumentUsers, isOnServer);
            this.AddDocumentUserCommand = new RelayCommand(this.AddDocumentUser, isOnServer);
            // An entry whose button tooltip is set cannot be edited or deleted; only a null
            // tooltip enables each command.
            this.EditDocumentUserCommand = new RelayCommand<DocumentUsersTableEntry>(this.EditDocumentUser, entry => entry != null && entry.TooltipEditButton == null);
            this.DeleteDocumentUserCommand = new RelayCommand<DocumentUsersTableEntry>(this.DeleteDocumentUser, entry => entry != null && entry.TooltipDeleteButton == null);

            this.UpdateAttachmentsCommand = new RelayCommand(this.LoadAttachments, isOnServer);
            this.AddAttachmentCommand = new RelayCommand(this.AddAttachment, isOnServer);
            // Download also needs the server's CanDownload flag on the entry.
            this.DownloadAttachmentCommand = new RelayCommand<DocumentAttachmentsTableEntry>(this.DownloadAttachment, entry => entry != null && entry.CanDownload && entry.TooltipDownload == null);
            this.EditAttachmentCommand = new RelayCommand<DocumentAttachmentsTableEntry>(this.EditAttachment, entry => entry != null && entry.TooltipEdit == null);
            this.DeleteAttachmentCommand = new RelayCommand<DocumentAttachmentsTableEntry>(this.DeleteAttachment, entry => entry != null && entry.TooltipDelete == null);

            // The three image commands differ only in the data property that receives the new
            // asset key and the log method that records a failure.
            this.SelectNewTitleImageCommand = new RelayCommand(async () => await this.SelectNewImage(key => this.Document.Data.TitleImage = key, ClientEventSource.Log.OnSelectNewTitleImageFailed), hasDocument);
            this.SelectNewTitleImageSmallCommand = new RelayCommand(async () => await this.SelectNewImage(key => this.Document.Data.TitleImageSmall = key, ClientEventSource.Log.OnSelectNewTitleImageSmallFailed), hasDocument);
            this.SelectNewHeadlineImageCommand = new RelayCommand(async () => await this.SelectNewImage(key => this.Document.Data.HeadlineImage = key, ClientEventSource.Log.OnSelectNewHeadlineImageFailed), hasDocument);
        }

        /// <summary>
        /// Positions of the tabs in the edit view, set by the view once it is loaded.
        /// </summary>
        public static int TabIndexChapters { get; set; }

        public static int TabIndexDeclarationOwners { get; set; }

        public static int TabIndexCreators { get; set; }

        public static int TabIndexDocumentProperties { get; set; }

        public static int TabIndexLcaTable { get; set; }

        public static int TabIndexDocumentUsers { get; set; }

        public static int TabIndexAttachments { get; set; }

        public static EditViewModel Instance
        {
            get { return _instance ?? (_instance = new EditViewModel()); }
        }

        /// <summary>
        /// The open document. A new one replaces the state of the previous one, which is disposed.
        /// </summary>
        public EpdDocument Document
        {
            get { return this.Get(() => this.Document); }
            set
            {
                // The old document is read before the switch so it can be disposed afterwards.
                // Assigning the same document again returns early, which keeps it from disposing
                // itself.
                EpdDocument previous = this.Document;
                if (ReferenceEquals(previous, value))
                {
                    return;
                }

                // Cleared first, so a BookmarkLink of the old document that is being edited gets
                // IsBeingEdited false before that document is disposed.
                this.SelectedTreeItem = null;
                this.SetAndRaisePropertyChanged(value, () => this.Document);
                // Disposed after the new value is stored. Disposing cancels its rendering and
                // releases its LCA, owners, creators, bookmark links and rendered pages.
                previous?.Dispose();

                // Conflicts, upload outcome, users and attachments all describe the previous
                // document's server state, so they start over for the new one.
                this.Conflicts.Clear();
                this.CurrentConflict = null;
                this.ConflictedEpdDocument = null;
                this.UploadState = UploadEpdStateEnum.None;
                this.Message = null;
                this.authorisations = new EpdAuthorisationListEntryPoco[0];
                this.DocumentUsers = new DocumentUsersTableEntry[0];
                this.DocumentUsersMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadUserListStatusEnumNoDownloadRequested);
                this.Attachments = new DocumentAttachmentsTableEntry[0];
                this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumNoDownloadRequested);
                // These three read straight from Document.Data and have no store of their own, so
                // their change has to be announced by hand.
                this.OnPropertyChanged(() => this.CurrentStatus);
                this.OnPropertyChanged(() => this.ProductName);
                this.OnPropertyChanged(() => this.ManufacturerName);

                // A document opened from a file renders itself; a downloaded one, not saved yet, is
                // rendered here.
                if (value != null && value.FileName == null)
                {
                    // The returned task is not awaited; the rendering arrives later through
                    // RenderedDocument. RefreshRenderedDocumentAsync also sets IsDirty, so a
                    // downloaded document starts out unsaved.
                    value.RefreshRenderedDocumentAsync();
                }

                if (value != null)
                {
                    // Lets OnDocumentPropertyChanged mark the tree choice again each time a new
                    // rendering replaces RenderedDocument.
                    value.PropertyChanged += this.OnDocumentPropertyChanged;
                }
            }
        }

        /// <summary>
        /// The open document is what the page reports as possibly unsaved; CanSaveDirtyItem and
        /// SaveDirtyItem act on it.
        /// </summary>
        public override DataWrapper MaybeDirtyItem => this.Document;

        /// <summary>
        /// The document's status on the server, as last known here.
        /// </summary>
        public string CurrentStatus => this.Document == null ? null : LocalizationHelper.GetLocalizedString(string.Format("EpdState{0}", this.Document.Data.Status));

        public string ProductName
        {
            get { return this.Document?.Data.ProductName; }
            // Goes through SetDocumentProperty, so an unchanged value causes no re-rendering. A
            // changed value is written into Data, announced, and rendered anew.
            set { this.SetDocumentProperty(value, this.Document.Data.ProductName, v => this.Document.Data.ProductName = v, () => this.ProductName); }
        }

        public string ManufacturerName
        {
            get { return this.Document?.Data.ManufacturerName; }
            set { this.SetDocumentProperty(value, this.Document.Data.ManufacturerName, v => this.Document.Data.ManufacturerName = v, () => this.ManufacturerName); }
        }

        public int SelectedTabIndex
        {
            get { return this.Get(() => this.SelectedTabIndex); }
            set { this.SetAndRaisePropertyChanged(value, () => this.SelectedTabIndex); }
        }

        /// <summary>
        /// The chapter, sub-heading or bookmark chosen in the chapter tree; a bookmark is edited
        /// while chosen, and the preview marks where the choice stands.
        /// </summary>
        public object SelectedTreeItem
        {
            get { return this.Get(() => this.SelectedTreeItem); }
            set
            {
                // The bookmark being left stops being edited, unless the same item is chosen
                // again.
                var previous = this.SelectedTreeItem as BookmarkLink;
                if (previous != null && !ReferenceEquals(previous, value))
                {
                    previous.IsBeingEdited = false;
                }

                this.SetAndRaisePropertyChanged(value, () => this.SelectedTreeItem);

                var link = value as BookmarkLink;
                if (link != null)
                {
                    link.IsBeingEdited = true;
                }

                // Any choice that is an IBookmarkLinkContainer, a BookmarkLink among them, marks
                // its areas on the current pages. Before the first rendering, RenderedDocument is
                // null and nothing is marked; OnDocumentPropertyChanged makes up for it later.
                var container = value as IBookmarkLinkContainer;
                if (container != null)
                {
                    this.Document?.RenderedDocument?.ShowOccurences(container);
                }
            }
        }

        public UploadEpdStateEnum UploadState
        {
            get { return this.Get(() => this.UploadState); }
            // Set by Upload, OnEpdStored and ResolveConflict; UploadCommand reads it to stay
            // disabled during Progress.
            set { this.SetAndRaisePropertyChanged(value, () => this.UploadState); }
        }

        /// <summary>
        /// The outcome of the last upload or status change.
        /// </summary>
        public string Message
        {
            get { return this.Get(() => this.Message); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Message); }
        }

        /// <summary>
        /// The parts that differ from the server's copy and are not resolved yet.
        /// </summary>
        public ObservableCollection<IMayHaveConflicts> Conflicts { get; } = new ObservableCollection<IMayHaveConflicts>();

        public IMayHaveConflicts CurrentConflict
        {
            // The conflict ShowConflict last moved to. The adopt and discard commands act on it
            // when they are given no part.
            get { return this.Get(() => this.CurrentConflict); }
            set { this.SetAndRaisePropertyChanged(value, () => this.CurrentConflict); }
        }

        /// <summary>
        /// The server's copy of the document properties while conflicts are open.
        /// </summary>
        public ConflictedEpdDocumentViewModel ConflictedEpdDocument
        {
            get { return this.Get(() => this.ConflictedEpdDocument); }
            set { this.SetAndRaisePropertyChanged(value, () => this.ConflictedEpdDocument); }
        }

        public IEnumerable<DocumentUsersTableEntry> DocumentUsers
        {
            get { return this.Get(() => this.DocumentUsers); }
            set { this.SetAndRaisePropertyChanged(value, () => this.DocumentUsers); }
        }

        public string DocumentUsersMessage
        {
            get { return this.Get(() => this.DocumentUsersMessage); }
            set { this.SetAndRaisePropertyChanged(value, () => this.DocumentUsersMessage); }
        }

        public IEnumerable<DocumentAttachmentsTableEntry> Attachments
        {
            get { return this.Get(() => this.Attachments); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Attachments); }
        }

        public string AttachmentsMessage
        {
            get { return this.Get(() => this.AttachmentsMessage); }
            set { this.SetAndRaisePropertyChanged(value, () => this.AttachmentsMessage); }
        }

        public ICommand SaveCommand { get; }

        public ICommand SaveAsCommand { get; }

        public ICommand UploadCommand { get; }

        public ICommand SendToVerificationCommand { get; }

        public ICommand SendToApprovalCommand { get; }

        public ICommand SendToReviewCommand { get; }

        public ICommand ShowNextConflictCommand { get; }

        public ICommand ShowPreviousConflictCommand { get; }

        /// <summary>
        /// Takes the server's version of the part given, or of the current conflict.
        /// </summary>
        public ICommand AdoptServerVersionCommand { get; }

        /// <summary>
        /// Keeps the local version of the part given, or of the current conflict.
        /// </summary>
        public ICommand DiscardChangesCommand { get; }

        public ICommand UpdateDocumentUsersCommand { get; }

        public ICommand AddDocumentUserCommand { get; }

        public ICommand EditDocumentUserCommand { get; }

        public ICommand DeleteDocumentUserCommand { get; }

        public ICommand UpdateAttachmentsCommand { get; }

        public ICommand AddAttachmentCommand { get; }

        public ICommand DownloadAttachmentCommand { get; }

        public ICommand EditAttachmentCommand { get; }

        public ICommand DeleteAttachmentCommand { get; }

        public ICommand SelectNewTitleImageCommand { get; }

        public ICommand SelectNewTitleImageSmallCommand { get; }

        public ICommand SelectNewHeadlineImageCommand { get; }

        /// <summary>
        /// Lets the user pick an image, copies it into the document's assets and hands its asset key
        /// to setKey. Returns the picked file's path, or null when nothing was picked.
        /// </summary>
        public Task<string> ChangeImage(Action<string> setKey)
        {
            // The file dialog, the copy into the assets and the call to setKey all run on a worker
            // thread, not the UI thread.
            return Task.Run(() =>
            {
                string fileName = DialogHelper.GetOpenFilename("png|jpg|jpeg|gif|bmp");
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return null;
                }

                // The asset key is the bare file name, so two pictures with the same name from
                // different folders get the same key.
                string key = Path.GetFileName(fileName);
                this.Document.DocumentContainer.AddAsset(key, fileName);
                setKey(key);
                return fileName;
            });
        }

        /// <summary>
        /// Writes the open document to the file; afterwards it counts as unchanged.
        /// </summary>
        public async Task Save(string fileName)
        {
            // Captured before the await, so the file written belongs to the document open when
            // saving started, even if Document changes meanwhile.
            EpdDocument document = this.Document;
            try
            {
                // EpdDocument.Save takes the document's lock, so it waits while a rendering is
                // writing data into the Word document.
                await Task.Run(() => document.Save(fileName));
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.OnSaveDocumentFailed(exception);
                // The failure is shown in Message and not rethrown, so callers such as
                // SaveDirtyItem get a completed task either way.
                this.Message = exception.Message;
            }
        }

        /// <summary>
        /// Lists the parts of the open document that differ from the server's copy, and shows the
        /// first of them.
        /// </summary>
        public void CheckForConflicts(EpdDocumentPoco serverDocument)
        {
            // Rebuilt from scratch on each call, so a part resolved earlier that differs again is
            // listed anew.
            this.Conflicts.Clear();
            foreach (BookmarkLink link in this.Document.Chapters.SelectMany(c => c.Contents).SelectMany(c => c.Bookmarks))
            {
                // Matched by bookmark name; a bookmark the server copy lacks is never counted as a
                // conflict.
                BookmarkPoco serverBookmark = serverDocument.Bookmarks.FirstOrDefault(b => b.Name == link.Name);
                if (serverBookmark != null && link.CheckForConflicts(serverBookmark))
                {
                    this.Conflicts.Add(link);
                }
            }

            // The LCA is compared only when both sides have one. Owners and creators, below, are
            // compared every time.
            if (this.Document.Lca != null && serverDocument.Lca != null && this.Document.Lca.CheckForConflicts(serverDocument.Lca))
            {
                this.Conflicts.Add(this.Document.Lca);
            }

            if (this.Document.Owners.CheckForConflicts(serverDocument.Owners))
            {
                this.Conflicts.Add(this.Document.Owners);
            }

            if (this.Document.Authors.CheckForConflicts(serverDocument.Authors))
            {
                this.Conflicts.Add(this.Document.Authors);
            }

            // Set even when no part differs. ShowConflict(0) then keeps CurrentConflict if it is
            // still listed, moves to the first conflict otherwise, and clears it when the list is
            // empty.
            this.ConflictedEpdDocument = new ConflictedEpdDocumentViewModel(serverDocument, this.Document.DocumentContainer.AssetFolder);
            this.ShowConflict(0);
        }

        public override bool CanSaveDirtyItem()
        {
            // Only a document that already has a file can be saved without asking for a name.
            return this.Document?.FileName != null;
        }

        protected override Task SaveDirtyItem()
        {
            // Save catches its own failures, so this task does not fault on a failed write.
            return this.Save(this.Document.FileName);
        }

        /// <summary>
        /// Sets the state and message for the server's answer to an upload. True when the answer
        /// is a conflict, so the server's copy has to be compared.
        /// </summary>
        internal bool OnEpdStored(EpdStoreResult result)
        {
            // Returns true only for Conflicted, which is the one answer after which Upload loads
            // the server copy.
            switch (result.Result)
            {
                case EpdResultType.Succeeded:
                case EpdResultType.SuccessLockingRemoved:
                    this.UploadState = UploadEpdStateEnum.Done;
                    this.Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageUploadEpdDone);
                    return false;
                case EpdResultType.NoChanges:
                    this.UploadState = UploadEpdStateEnum.Done;
                    this.Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageUploadEpdDoneNoChanges);
                    return false;
                case EpdResultType.Conflicted:
                    this.UploadState = UploadEpdStateEnum.Conflicts;
                    this.Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageUploadEpdConflicts);
                    return true;
                case EpdResultType.LockedByAnotherUser:
                    this.UploadState = UploadEpdStateEnum.Failed;
                    this.Message = LocalizationHelper.GetLocalizedString(() => Resources.EpdLockedByAnotherUser);
                    return false;
                case EpdResultType.UserNotAuthorized:
                    this.UploadState = UploadEpdStateEnum.Failed;
                    this.Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageAccessDenied);
                    return false;
                // Any other result is logged with the server's text, or with the enum name when
                // the text is null, and shown as a failure.
                default:
                    ClientEventSource.Log.StoreEpdFailed(this.Document.Data.Epd2LanguageId, result.ResultText ?? result.Result.ToString());
                    this.UploadState = UploadEpdStateEnum.Failed;
                    this.Message = result.ResultText ?? LocalizationHelper.GetLocalizedString(() => Resources.UnknownServerError);
                    return false;
            }
        }

        /// <summary>
        /// The users of the document on the server, as the list shows them.
        /// </summary>
        internal void ShowDocumentUsers(IList<EpdAuthorisationListEntryPoco> list)
        {
            this.authorisations = list ?? new EpdAuthorisationListEntryPoco[0];
            // The same value for every row: whether the open document has a server id.
            bool loadedFromServer = this.Document != null && this.Document.Data.Epd2LanguageId > 0;
            // Built once with ToArray, so the view's enumerations do not create new row objects
            // each time.
            this.DocumentUsers = this.authorisations.Select(a => new DocumentUsersTableEntry
            {
                UserId = a.UserId,
                Firstname = a.FirstName,
                Lastname = a.LastName,
                Role = LocalizationHelper.GetLocalizedString(string.Format("EpdRoleType{0}", a.EpdRole)),
                CanEdit = a.CanEdit,
                CanDelete = a.CanDelete,
                IsInvited = a.IsInvited,
                IsRequested = a.IsRequested,
                IsResponsiblePerson = a.EpdRole == EpdRoleType.ResponsiblePerson,
                LoadedFromServer = loadedFromServer
            }).ToArray();
            this.DocumentUsersMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadUserListStatusEnumDownloadComplete);
        }

        internal void ShowAttachments(IList<EpdAttachmentListEntryPoco> list)
        {
            // A null list from the server shows as an empty table.
            this.Attachments = (list ?? new EpdAttachmentListEntryPoco[0]).Select(a => new DocumentAttachmentsTableEntry
            {
                Id = a.Id,
                FileName = a.FileName,
                Description = a.Description,
                IsPublic = a.IsPublic,
                CanDelete = a.CanDelete,
                CanDownload = a.CanDownload
            }).ToArray();
            this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumDownloadComplete);
        }

        /// <summary>
        /// A new rendering of the pages marks nothing; the choice in the chapter tree is marked on
        /// it again.
        /// </summary>
        private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of RenderedDocument matters here; other property changes of the
            // document are ignored.
            var container = this.SelectedTreeItem as IBookmarkLinkContainer;
            if (e.PropertyName == nameof(EpdDocument.RenderedDocument) && container != null)
            {
                this.Document?.RenderedDocument?.ShowOccurences(container);
            }
        }

        private void SetDocumentProperty(string value, string current, Action<string> set, System.Linq.Expressions.Expression<Func<string>> property)
        {
            // Ordinal string comparison: setting the same text again neither writes nor renders.
            if (value == current)
            {
                return;
            }

            set(value);
            this.OnPropertyChanged(property);
            // Goes through the same path as other part changes: the document is marked dirty and
            // rendered anew with the new text.
            this.Document.OnDocumentUpdateRequired(this, EventArgs.Empty);
        }

        private async void SaveAs()
        {
            try
            {
                // A cancelled dialog yields an empty name, and the method ends here without
                // saving.
                string fileName = DialogHelper.GetSaveFilename("epd");
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return;
                }

                // Save handles its own failures; the catch below is for the file dialog.
                await this.Save(fileName);
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.OnSaveDocumentAsFailed(exception);
            }
        }

        private async Task SelectNewImage(Action<string> setKey, Action<Exception> logFailure)
        {
            try
            {
                // Renders anew only when an image was picked; null means the dialog was cancelled.
                if (await this.ChangeImage(setKey) != null)
                {
                    this.Document.OnDocumentUpdateRequired(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                logFailure(exception);
            }
        }

        /// <summary>
        /// Asks, then sends the document to the server; on a conflict the server's copy is loaded
        /// and compared part by part.
        /// </summary>
        private async Task Upload()
        {
            // Read before any await, so the later load of the server copy uses the id of the
            // document that was actually uploaded.
            int epdId = this.Document.Data.Epd2LanguageId;
            try
            {
                // The state moves from WaitForConfirmation to Progress, and then to whatever
                // OnEpdStored picks; any answer but Yes puts it back to None.
                this.UploadState = UploadEpdStateEnum.WaitForConfirmation;
                var confirmation = new StandardDialogViewModel
                {
                    Title = LocalizationHelper.GetLocalizedString(() => Resources.DialogTitleUploadEpdDocument),
                    Text = LocalizationHelper.GetLocalizedString(() => Resources.UploadDialogTextConfirmation),
                    Icon = DialogIcon.Question,
                    DialogOptions = DialogOptions.YesNo
                };
                // The dialog's answer is read from the view model after the awaited request
                // returns.
                await this.OnDialogRequested(confirmation);
                if (confirmation.DialogResult != DialogResult.Yes)
                {
                    this.UploadState = UploadEpdStateEnum.None;
                    return;
                }

                this.UploadState = UploadEpdStateEnum.Progress;
                this.Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageStoreEpd);
                // Packing takes the document's lock and may wait for a rendering, so it runs off
                // the UI thread.
                byte[] content = await Task.Run(() => this.Document.ToBytes());
                // The server receives only the package bytes. Its answer sets the state and
                // message, and only a conflict continues to the comparison.
                if (!this.OnEpdStored(await EpdDocumentService.Instance.StoreEpdAsync(content)))
                {
                    return;
                }

                EpdDocumentPoco serverDocument;
                try
                {
                    // If this load fails, UploadState stays at Conflicts from OnEpdStored, with a
                    // message that the server copy is missing.
                    serverDocument = await EpdDocumentService.Instance.LoadEpdDocumentAsync(epdId);
                }
                catch (Exception exception)
                {
                    ClientEventSource.Log.LoadServerEpdFailed(epdId, exception);
                    this.Message = LocalizationHelper.GetLocalizedString(() => Resources.MessageMissingEpdOnServer);
                    return;
                }

                this.CheckForConflicts(serverDocument);
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.FailedToExecuteEpdUplodProcess(exception);
                this.UploadState = UploadEpdStateEnum.Failed;
                // Access errors get a fixed text; any other error shows its own message.
                this.Message = IsAccessDenied(exception)
                    ? LocalizationHelper.GetLocalizedString(() => Resources.MessageAccessDenied)
                    : exception.Message;
            }
        }

        /// <summary>
        /// Missing rights arrive as a MessageSecurityException or as a fault that names it.
        /// </summary>
        private static bool IsAccessDenied(Exception exception)
        {
            // Three forms count as an access error: the exception itself, a fault wrapping one, or
            // a fault whose detail names the type by its short name, "MessageSecurityException".
            var fault = exception as FaultException<EcoEpdFault>;
            return exception is MessageSecurityException || fault?.InnerException is MessageSecurityException
                || fault?.Detail?.ExceptionType == typeof(MessageSecurityException).Name;
        }

        private async void ChangeStatus(EpdStatus targetStatus)
        {
            // The dialog does the status change itself. The local status, CurrentStatus and
            // Message change only when the dialog calls AfterChangeAction.
            var dialog = new EpdStatusChangeViewModel(targetStatus) { Epd2LanguageId = this.Document.Data.Epd2LanguageId };
            dialog.AfterChangeAction = () =>
            {
                this.Document.Data.Status = targetStatus;
                this.OnPropertyChanged(() => this.CurrentStatus);
                this.Message = dialog.Message;
            };
            await this.OnDialogRequested(dialog);
        }

        /// <summary>
        /// Moves by step through the conflicts, round from the last to the first, and shows the
        /// tab that holds the part.
        /// </summary>
        private void ShowConflict(int step)
        {
            try
            {
                // An empty list just clears the current conflict.
                if (this.Conflicts.Count == 0)
                {
                    this.CurrentConflict = null;
                    return;
                }

                // A current conflict that is null or no longer listed gives -1, which is treated
                // as 0. Adding Count before the modulo keeps the index positive for step -1: with
                // 3 conflicts at index 0, (0 - 1 + 3) % 3 = 2, the last one.
                int index = Math.Max(this.Conflicts.IndexOf(this.CurrentConflict), 0);
                this.CurrentConflict = this.Conflicts[(index + step + this.Conflicts.Count) % this.Conflicts.Count];

                // Each kind of part opens the tab that holds it. A bookmark is also chosen in the
                // chapter tree, which starts its editing and marks it on the pages.
                if (this.CurrentConflict is BookmarkLink)
                {
                    this.SelectedTabIndex = TabIndexChapters;
                    this.SelectedTreeItem = this.CurrentConflict;
                }
                else if (this.CurrentConflict is LcaWrapper)
                {
                    this.SelectedTabIndex = TabIndexLcaTable;
                }
                else if (this.CurrentConflict is DeclarationOwnerListWrapper)
                {
                    this.SelectedTabIndex = TabIndexDeclarationOwners;
                }
                else if (this.CurrentConflict is EpdCreatorsListWrapper)
                {
                    this.SelectedTabIndex = TabIndexCreators;
                }
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.OnShowNextConflictCommandFailed(exception);
            }
        }

        private void ResolveConflict(IMayHaveConflicts part, bool adoptServerVersion)
        {
            // Null means the current conflict.
            part = part ?? this.CurrentConflict;
            if (adoptServerVersion)
            {
                part.AdoptServerVersion();
            }
            else
            {
                part.DiscardChanges();
            }

            // Cleared only after the part has applied the chosen version.
            part.IsConflicted = false;
            // The index is taken before removal, so afterwards it points at the part that followed
            // the resolved one.
            int index = this.Conflicts.IndexOf(part);
            this.Conflicts.Remove(part);
            // With the last conflict gone, the comparison ends: the server copy is dropped and the
            // upload state returns to None.
            if (this.Conflicts.Count == 0)
            {
                this.CurrentConflict = null;
                this.ConflictedEpdDocument = null;
                this.UploadState = UploadEpdStateEnum.None;
                return;
            }

            // The next part moves up into the place of the resolved one.
            this.CurrentConflict = this.Conflicts[Math.Min(Math.Max(index, 0), this.Conflicts.Count - 1)];
            // ShowConflict(0) keeps this part and opens its tab. Example: resolving the last of 3
            // conflicts at index 2 leaves 2, so the index is clamped to 1.
            this.ShowConflict(0);
        }

        private async void LoadDocumentUsers()
        {
            // Shown while loading. It is replaced by the completion text in ShowDocumentUsers, or
            // by an error text below.
            this.DocumentUsersMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadUserListStatusEnumDownloadingUserList);
            try
            {
                this.ShowDocumentUsers(await EpdAuthorisationService.Instance.GetEpdAuthorisationListAsync(this.Document.Data.Epd2LanguageId));
            }
            catch (Exception exception) when (IsAccessDenied(exception))
            {
                // Missing rights get a fixed text. The when filter passes every other error to the
                // next catch, which shows its message.
                this.DocumentUsersMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadUserListStatusEnumSecurityException);
            }
            catch (Exception exception)
            {
                this.DocumentUsersMessage = exception.Message;
            }
        }

        private async void AddDocumentUser()
        {
            // After a user is added, the list is reloaded from the server rather than patched
            // locally.
            await this.OnDialogRequested(new DocumentUserAddViewModel
            {
                Epd2LanguageId = this.Document.Data.Epd2LanguageId,
                AfterAddAction = this.LoadDocumentUsers
            });
        }

        private async void EditDocumentUser(DocumentUsersTableEntry entry)
        {
            // The full server record is looked up by UserId, since the row lacks the email and the
            // authorisation id.
            EpdAuthorisationListEntryPoco authorisation = this.authorisations.First(a => a.UserId == entry.UserId);
            // IsCurrentUserResponsiblePerson is worked out from the same list: it is true when the
            // signed-in user holds the ResponsiblePerson role on this document.
            await this.OnDialogRequested(new DocumentUserEditViewModel
            {
                EpdAuthorisationId = authorisation.Id,
                Epd2LanguageId = this.Document.Data.Epd2LanguageId,
                UserId = authorisation.UserId,
                Firstname = authorisation.FirstName,
                Lastname = authorisation.LastName,
                Email = authorisation.Email,
                OriginalEpdRole = authorisation.EpdRole,
                EpdRole = authorisation.EpdRole,
                IsCurrentUserResponsiblePerson = this.authorisations.Any(a => a.UserId == Authentication.AuthenticatedUserId && a.EpdRole == EpdRoleType.ResponsiblePerson),
                AfterSaveAction = this.LoadDocumentUsers
            });
        }

        private async void DeleteDocumentUser(DocumentUsersTableEntry entry)
        {
            // The dialog performs the deletion; AfterDeleteAction then reloads the list.
            await this.OnDialogRequested(new DocumentUserDeleteViewModel
            {
                UserId = entry.UserId,
                Epd2LanguageId = this.Document.Data.Epd2LanguageId,
                FirstName = entry.Firstname,
                LastName = entry.Lastname,
                AfterDeleteAction = this.LoadDocumentUsers
            });
        }

        private async void LoadAttachments()
        {
            // The same message flow as for users: a loading text first, then the completion text
            // or an error text.
            this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumDownloadingAttachmentsList);
            try
            {
                this.ShowAttachments(await EpdAttachmentService.Instance.GetEpdAttachmentListAsync(this.Document.Data.Epd2LanguageId));
            }
            catch (Exception exception) when (IsAccessDenied(exception))
            {
                this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumSecurityException);
            }
            catch (Exception exception)
            {
                this.AttachmentsMessage = exception.Message;
            }
        }

        private async void AddAttachment()
        {
            await this.OnDialogRequested(new DocumentAttachmentAddViewModel
            {
                Epd2LanguageId = this.Document.Data.Epd2LanguageId,
                AfterUploadAction = this.LoadAttachments
            });
        }

        private async void EditAttachment(DocumentAttachmentsTableEntry entry)
        {
            // Seeds the dialog with the row's current values; the list reloads after saving.
            await this.OnDialogRequested(new DocumentAttachmentEditViewModel
            {
                AttachmentId = entry.Id,
                Epd2LanguageId = this.Document.Data.Epd2LanguageId,
                FileName = entry.FileName,
                Description = entry.Description,
                IsPublic = entry.IsPublic,
                AfterSaveAction = this.LoadAttachments
            });
        }

        private async void DeleteAttachment(DocumentAttachmentsTableEntry entry)
        {
            await this.OnDialogRequested(new DocumentAttachmentDeleteViewModel
            {
                AttachmentId = entry.Id,
                FileName = entry.FileName,
                AfterDeleteAction = this.LoadAttachments
            });
        }

        private async void DownloadAttachment(DocumentAttachmentsTableEntry entry)
        {
            try
            {
                // The save dialog filter takes the attachment's extension without its dot, e.g.
                // "report.pdf" gives "pdf". A name without an extension gives "*".
                string extension = Path.GetExtension(entry.FileName ?? string.Empty).TrimStart('.');
                string fileName = DialogHelper.GetSaveFilename(string.IsNullOrEmpty(extension) ? "*" : extension);
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return;
                }

                this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumDownloadingSingleFile);
                // The whole file arrives as one byte array before anything is written.
                byte[] content = await EpdAttachmentService.Instance.DownloadEpdAttachmentFileAsync(entry.Id);
                // Written on the continuing thread, replacing any existing file of that name.
                File.WriteAllBytes(fileName, content);
                this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumSingleFileDownloaded);
            }
            catch (Exception exception) when (IsAccessDenied(exception))
            {
                this.AttachmentsMessage = LocalizationHelper.GetLocalizedString(() => Resources.DownloadAttachmentsListStatusEnumSecurityException);
            }
            catch (Exception exception)
            {
                this.AttachmentsMessage = exception.Message;
            }
        }
    }
}
