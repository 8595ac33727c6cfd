/*
 * Asks the server to move one EPD language version to a target status and reports the outcome in
 * the dialog. The constructor builds a localization key prefix from the target status, and every
 * text the dialog shows is looked up under that prefix. OK checks the terms of use for
 * verification, shows a sending message, then runs ChangeStatus on a background task and passes
 * the result to OnStatusChanged. On success, OnStatusChanged closes the dialog and runs
 * AfterChangeAction; otherwise it shows a message. Epd2LanguageId must be set before OK, because
 * ChangeStatus sends it to the server.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using Talsara.Localization;
    using Talsara.UI;
    using VeldaZo.Enums;
    using VeldaZo.Objects;
    using Lie.Client.OnlineServices;

    /// <summary>
    /// Dialog that sends the document on the server to verification, approval or review. Sending it
    /// to verification needs the terms of use accepted.
    /// </summary>
    public class EpdStatusChangeViewModel : OverlayDialogViewModel
    {
        private readonly string textKey;

        public EpdStatusChangeViewModel(EpdStatus targetStatus)
        {
            this.TargetStatus = targetStatus;
            // The texts are named after the target: SendToVerificationText..., SendToApprovalText...
            this.textKey = "SendTo" + targetStatus.ToString().Substring("To".Length) + "Text";
            this.Title = LocalizationHelper.GetLocalizedString(this.textKey + "Title");
            this.DialogOptions = DialogOptions.OkCancel;
        }

        public EpdStatus TargetStatus { get; }

        /// <summary>
        /// Identifies the document version on the server; it is passed to every status service
        /// call.
        /// </summary>
        public int Epd2LanguageId { get; set; }

        public bool IsTermsOfUseRequired => this.TargetStatus == EpdStatus.ToVerification;

        public bool TermsOfUseAccepted
        {
            get { return this.Get(() => this.TermsOfUseAccepted); }
            set { this.SetAndRaisePropertyChanged(value, () => this.TermsOfUseAccepted); }
        }

        public string ConfirmText => LocalizationHelper.GetLocalizedString(this.textKey + "Confirm");

        public string Message
        {
            get { return this.Get(() => this.Message); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Message); }
        }

        /// <summary>
        /// Runs once the server has changed the status, after the dialog has closed.
        /// </summary>
        public Action AfterChangeAction { get; set; }

        protected override void OkCommandExecute()
        {
            // Only ToVerification requires the terms; the dialog stays open with a prompt until
            // they are accepted.
            if (this.IsTermsOfUseRequired && !this.TermsOfUseAccepted)
            {
                this.Message = LocalizationHelper.GetLocalizedString(this.textKey + "MessageAcceptRequired");
                return;
            }

            this.Message = LocalizationHelper.GetLocalizedString(this.textKey + "MessageSending");
            // The server call runs off the calling thread, and both its result and any exception
            // are handled inside the task.
            Task.Run(() =>
            {
                try
                {
                    this.OnStatusChanged(this.ChangeStatus());
                }
                catch (Exception exception)
                {
                    // Any failure of the call, including a thrown service error, is shown as its
                    // exception text rather than as a result.
                    this.Message = exception.Message;
                }
            });
        }

        /// <summary>
        /// Closes the dialog when the server has changed the status, else shows why not.
        /// </summary>
        internal void OnStatusChanged(EpdStatusChangeResult result)
        {
            switch (result.Result)
            {
                case EpdResultType.Succeeded:
                    this.Message = LocalizationHelper.GetLocalizedString(this.textKey + "MessageSentSuccessful");
                    this.OnCloseOverlayRequested();
                    // AfterChangeAction is optional; it runs only on success, after the close
                    // request.
                    this.AfterChangeAction?.Invoke();
                    break;
                case EpdResultType.UserNotAuthorized:
                    this.Message = LocalizationHelper.GetLocalizedString(this.textKey + "MessageAccessDenied");
                    break;
                default:
                    // Server results other than success and access denied show the server's own
                    // text, or the generic unknown-server-error text when that text is null.
                    this.Message = result.ResultText ?? LocalizationHelper.GetLocalizedString(() => Resources.UnknownServerError);
                    break;
            }
        }

        private EpdStatusChangeResult ChangeStatus()
        {
            // Only verification passes the terms acceptance to the server; any target other than
            // verification or approval is sent to review.
            switch (this.TargetStatus)
            {
                case EpdStatus.ToVerification:
                    return EpdStatusService.Instance.ChangeEpdStateToVerification(this.Epd2LanguageId, this.TermsOfUseAccepted);
                case EpdStatus.ToApproval:
                    return EpdStatusService.Instance.ChangeEpdStateToApproval(this.Epd2LanguageId);
                default:
                    return EpdStatusService.Instance.ChangeEpdStateToReview(this.Epd2LanguageId);
            }
        }
    }
}
