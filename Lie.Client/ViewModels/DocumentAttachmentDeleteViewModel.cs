/*
 * Asks the user to confirm deleting one attachment, identified by AttachmentId, and on OK deletes
 * it through the attachment service. Unlike the add and edit dialogs, the work runs on the calling
 * thread. AfterDeleteAction then runs before the overlay close is requested.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using Talsara.Localization;
    using Talsara.UI;
    using Lie.Client.OnlineServices;

    /// <summary>
    /// Dialog for confirming the deletion of a document attachment.
    /// </summary>
    public class DocumentAttachmentDeleteViewModel : OverlayDialogViewModel
    {
        public DocumentAttachmentDeleteViewModel()
        {
            this.Title = LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentDeleteTextTitle);
            this.DialogOptions = DialogOptions.OkCancel;
        }

        public string FileName { get; set; }

        public Guid AttachmentId { get; set; }

        public Action AfterDeleteAction { get; set; }

        public string ConfirmMessage
        {
            get
            {
                // The localized confirmation text receives FileName as its {0} argument, so
                // FileName should be set before this text is read.
                return string.Format(LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentDeleteTextConfirmMessage), this.FileName);
            }
        }

        public string Message
        {
            get { return this.Get(() => this.Message); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Message); }
        }

        protected override void OkCommandExecute()
        {
            // The deleting message is set before the synchronous service call starts.
            this.Message = LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentDeleteMessageDeleting);
            EpdAttachmentService.Instance.DeleteEpdAttachment(this.AttachmentId);
            this.AfterDeleteAction?.Invoke();
            this.OnCloseOverlayRequested();
        }
    }
}
