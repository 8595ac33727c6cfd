/*
 * Collects a file path, a description and a public flag for a new attachment and uploads it
 * through the attachment service. Choosing a file fills FullPath, and it also sets the description
 * to the file name if the description is still blank. On OK the checks and the upload run on a
 * background task, and progress and errors are reported through Message. On success the overlay
 * close is requested first and the caller's AfterUploadAction runs after it. The extension list is
 * public and static, so the edit dialog reuses it.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Security;
    using System.Threading.Tasks;
    using System.Windows;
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
    /// Dialog for uploading a new document attachment.
    /// </summary>
    public class DocumentAttachmentAddViewModel : OverlayDialogViewModel
    {
        private ICommand selectFileCommand;
        /// <summary>
        /// Extensions are stored without dots; ValidExtensions adds the dots for display, and
        /// SelectFile joins the entries with | for the open-file dialog.
        /// </summary>
        public static readonly string[] ValidExtensionsList = new[]
            {
                "txt",
                "doc",
                "docx",
                "docm",
                "pdf",
                "xls",
                "xlsx",
                "xslm",
                "ppt",
                "jpg",
                "jpeg",
                "png",
                "gif"
            };

        public DocumentAttachmentAddViewModel()
        {
            this.Title = LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentAddTextTitle);
            this.DialogOptions = DialogOptions.OkCancel;
        }

        /// <summary>
        /// Must be set by the caller before OK, because it is copied unchanged into the uploaded
        /// entry.
        /// </summary>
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
            // Renders the list as display text, so the first three entries come out as .txt, .doc,
            // .docx.
            get { return string.Join(", ", ValidExtensionsList.Select(it => $".{it}")); }
        }

        /// <summary>
        /// Runs after a successful upload, once the overlay close has been requested; if it is
        /// null, nothing is called.
        /// </summary>
        public Action AfterUploadAction { get; set; }

        public ICommand SelectFileCommand
        {
            // The command is created on first read and reused after that.
            get { return this.selectFileCommand ?? (this.selectFileCommand = new RelayCommand(this.SelectFile)); }
        }

        private void SelectFile()
        {
            var selectedFileName = DialogHelper.GetOpenFilename(string.Join("|", ValidExtensionsList));

            // A blank result leaves the current path and description unchanged.
            if (string.IsNullOrWhiteSpace(selectedFileName))
            {
                return;
            }

            this.FullPath = selectedFileName;

            // A description the user already typed is kept; only a blank one is replaced with the
            // file name.
            if (string.IsNullOrWhiteSpace(this.Description))
            {
                this.Description = Path.GetFileName(selectedFileName);
            }
        }

        protected override void OkCommandExecute()
        {
            // The work runs on a thread-pool task, so OkCommandExecute returns at once and every
            // outcome reaches the user only through Message.
            Task.Run(
                () =>
                    {
                        if (string.IsNullOrWhiteSpace(this.FullPath))
                        {
                            this.Message =
                                LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentAddMessageNoFileSelected);
                            return;
                        }

                        // The old message is cleared only once a file is known to be selected; in
                        // the no-file case the old message is simply overwritten.
                        this.Message = string.Empty;

                        if (string.IsNullOrWhiteSpace(this.Description))
                        {
                            this.Message =
                                LocalizationHelper.GetLocalizedString(
                                    () => Resources.DocumentAttachmentAddMessageDescriptionMissing);
                            return;
                        }

                        try
                        {
                            // The whole file is read into memory before the entry is built; if the
                            // read fails, the general catch shows the error text.
                            var fileContent = File.ReadAllBytes(this.FullPath);

                            var documentAttachment = new EpdAttachmentListEntryPoco()
                                                         {
                                                             Epd2LanguageId = this.Epd2LanguageId,
                                                             FileName = Path.GetFileName(this.FullPath),
                                                             Description = this.Description,
                                                             IsPublic = this.IsPublic
                                                         };
                            this.Message =
                                LocalizationHelper.GetLocalizedString(
                                    () => Resources.DocumentAttachmentAddMessageFileIsBeingUploaded);
                            // The entry carries only the file name and not the path; the file
                            // bytes are passed as a separate argument.
                            var uploadResult = EpdAttachmentService.Instance.StoreEpdAttachment(documentAttachment, fileContent);

                            if (uploadResult.Result == EpdResultType.Succeeded)
                            {
                                this.OnCloseOverlayRequested();
                                this.AfterUploadAction?.Invoke();
                                return;
                            }

                            var failMessage = LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentAddMessageFileUploadFailed);
                            // The localized failure text receives the result value as its {0}
                            // argument.
                            this.Message = string.Format(failMessage, uploadResult.Result);
                        }
                        catch (FaultException<EcoEpdFault> f)
                        {
                            // Missing rights are recognised in two ways: from a
                            // MessageSecurityException wrapped inside the fault, or from the fault
                            // detail naming that type by its short name.
                            if (f.InnerException is MessageSecurityException ||
                                (f.Detail != null && f.Detail.ExceptionType == typeof(MessageSecurityException).Name))
                            {
                                this.Message =
                                    LocalizationHelper.GetLocalizedString(
                                        () => Resources.DocumentAttachmentAddMessageNoRights);
                            }
                            else
                            {
                                this.Message = f.Message;
                                // Any other fault shows its message and is then rethrown, so it
                                // leaves the background task instead of reaching the general catch
                                // below.
                                throw;
                            }
                        }
                        catch (Exception e)
                        {
                            this.Message = e.Message;
                        }
                    });
        }
    }
}
