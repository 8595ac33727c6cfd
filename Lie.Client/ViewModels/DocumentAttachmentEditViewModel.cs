/*
 * Edits the description, the public flag and, optionally, the file of an existing attachment, then
 * saves it through the same service call used for uploads. The caller fills in AttachmentId,
 * Epd2LanguageId, FileName, Description and IsPublic, and picking a new file replaces FullPath and
 * FileName. On OK the save runs on a background task and reports through Message. On success the
 * overlay close is requested and then AfterSaveAction runs.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Security;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Talsara.Localization;
    using Talsara.UI;
    using Talsara.UI.Commands;
    using Talsara.Wpf.Tools;
    using VeldaZo;
    using VeldaZo.Enums;
    using VeldaZo.Exceptions;
    using Lie.Client.OnlineServices;

    /// <summary>
    /// Dialog for editing an existing document attachment.
    /// </summary>
    public class DocumentAttachmentEditViewModel : OverlayDialogViewModel
    {
        private ICommand selectFileCommand;

        public DocumentAttachmentEditViewModel()
        {
            this.Title = LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentEditTextTitle);
            this.DialogOptions = DialogOptions.OkCancel;
        }

        /// <summary>
        /// Sent as the entry's Id; this distinguishes the save from the add dialog's entry, which
        /// leaves Id unset.
        /// </summary>
        public Guid AttachmentId { get; set; }

        public int Epd2LanguageId { get; set; }

        public string Description
        {
            get { return this.Get(() => this.Description); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Description); }
        }

        public bool IsPublic
        {
            get { return this.Get(() => this.IsPublic); }
            set { this.SetAndRaisePropertyChanged(value, () => this.IsPublic); }
        }

        public string FileName
        {
            get { return this.Get(() => this.FileName); }
            set { this.SetAndRaisePropertyChanged(value, () => this.FileName); }
        }

        public string FullPath
        {
            get { return this.Get(() => this.FullPath); }
            set { this.SetAndRaisePropertyChanged(value, () => this.FullPath); }
        }

        public string Message
        {
            get { return this.Get(() => this.Message); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Message); }
        }

        public string ValidExtensions
        {
            // Uses the add dialog's extension list, so both dialogs accept the same file types.
            get { return string.Join(", ", DocumentAttachmentAddViewModel.ValidExtensionsList.Select(it => $".{it}")); }
        }
        public ICommand SelectFileCommand
        {
            get { return this.selectFileCommand ?? (this.selectFileCommand = new RelayCommand(this.SelectFile)); }
        }

        /// <summary>
        /// Runs after a successful save, once the overlay close has been requested; if it is null,
        /// nothing is called.
        /// </summary>
        public Action AfterSaveAction { get; set; }


        private void SelectFile()
        {
            var selectedFileName = DialogHelper.GetOpenFilename(string.Join("|", DocumentAttachmentAddViewModel.ValidExtensionsList));

            if (string.IsNullOrWhiteSpace(selectedFileName))
            {
                return;
            }

            this.FullPath = selectedFileName;
            // Unlike the add dialog, FileName is kept as its own property, because it is sent as
            // it stands even when no new file was picked.
            this.FileName = Path.GetFileName(selectedFileName);
            
            // A description that is already present is kept; only a blank one takes the file name.
            if (string.IsNullOrWhiteSpace(this.Description))
            {
                this.Description = Path.GetFileName(selectedFileName);
            }
        }

        protected override void OkCommandExecute()
        {
            // Runs on a thread-pool task, so OkCommandExecute returns at once and outcomes are
            // shown only through Message.
            Task.Run(
                () =>
                    {
                        try
                        {
                            this.Message = string.Empty;

                            if (string.IsNullOrWhiteSpace(this.Description))
                            {
                                this.Message = LocalizationHelper.GetLocalizedString(
                                        () => Resources.DocumentAttachmentEditMessageDescriptionMissing);
                                return;
                            }

                            // When no new file was selected, content stays null and only the
                            // metadata with the existing FileName is sent; when a path is set, the
                            // whole file is read into memory.
                            byte[] fileContent = null;
                            if (!string.IsNullOrWhiteSpace(this.FullPath))
                            {
                                fileContent = File.ReadAllBytes(this.FullPath);
                            }

                            var documentAttachment = new EpdAttachmentListEntryPoco()
                                                         {
                                                             Id = this.AttachmentId,
                                                             Epd2LanguageId = this.Epd2LanguageId,
                                                             FileName = this.FileName,
                                                             Description = this.Description,
                                                             IsPublic = this.IsPublic
                                                         };

                            this.Message =
                                LocalizationHelper.GetLocalizedString(
                                    () => Resources.DocumentAttachmentEditMessageSavingAttachment);
                            // This is the same store call the add dialog makes, here with Id set
                            // and with content that may be null.
                            var uploadResult = EpdAttachmentService.Instance.StoreEpdAttachment(documentAttachment, fileContent);

                            if (uploadResult.Result == EpdResultType.Succeeded)
                            {
                                this.OnCloseOverlayRequested();
                                this.AfterSaveAction?.Invoke();
                                return;
                            }

                            var failMessage = LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentEditMessageSaveFailed);
                            // The localized failure text receives the result value as its {0}
                            // argument.
                            this.Message = string.Format(failMessage, uploadResult.Result);
                        }
                        catch (FaultException<EcoEpdFault> f)
                        {
                            // Missing rights are detected as in the add dialog: from an inner
                            // MessageSecurityException, or from the fault detail naming that type.
                            if (f.InnerException is MessageSecurityException || (f.Detail != null && f.Detail.ExceptionType == typeof (MessageSecurityException).Name))
                            {
                                this.Message =
                                    LocalizationHelper.GetLocalizedString(
                                        () => Resources.DocumentAttachmentEditMessageNoRights);
                                return;
                            }
                                // Any other fault shows a fixed localized text instead of the
                                // fault's own message, and unlike in the add dialog it is not
                                // rethrown.
                                this.Message = LocalizationHelper.GetLocalizedString(
                                    () => Resources.DocumentAttachmentEditMessageSaveFailedWithException);
                        }
                        catch (Exception e)
                        {
                            // Errors that are not faults, including file read errors, show their
                            // own message.
                            this.Message = e.Message;
                        }
                    });
        }
    }
}
