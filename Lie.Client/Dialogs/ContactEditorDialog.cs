/*
 * Hosts a contact editor in a Metro dialog, used to request a new contact or a change to an
 * existing one for an EPD. The constructor wraps the contact data and wires three commands into
 * the editor view. ChangeLogo keeps the bytes and file name of a newly chosen image. SubmitRequest
 * builds a modification request from the wrapper, the IDs and any new logo. It then sends the
 * request to EpdContactService, shows the result for a few seconds and hides itself. IsEnabled is
 * turned off during each async action and gates every command.
 */
namespace Lie.Client.Dialogs
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Talsara.Localization;
    using Talsara.UI.Commands;

    using global::MahApps.Metro.Controls.Dialogs;

    using VeldaZo;
    using VeldaZo.Enums;

    using Lie.Client.Dialogs.Editors;
    using Lie.Client.Domain;
    using Lie.Client.OnlineServices;
    using Lie.Client.ViewModels;

    using Shared.Logging;

    public sealed class ContactEditorDialog : BaseMetroDialog, IDisposable
    {
        #region Fields

        /// <summary>
        /// At least one of authorId and lcaOwnerId is non-null; the constructor throws otherwise.
        /// </summary>
        private readonly Guid? authorId;

        private readonly LegalPersonWrapper contact;

        /// <summary>
        /// True when the constructor received no data, which makes the submit a New request with a
        /// fresh Guid.
        /// </summary>
        private readonly bool createNew;

        private readonly ContactEditor editor;

        private readonly int epdId;

        private readonly Guid? lcaOwnerId;

        private readonly int? contactInfoId;

        private bool disposed;

        /// <summary>
        /// Stays null until the user picks a new logo. While null, the submit sends no image bytes
        /// and falls back to the contact's existing logo name.
        /// </summary>
        private byte[] imageData;

        private string logoName;

        #endregion

        #region Constructors and Destructors

        public ContactEditorDialog(LegalPersonPoco data, int epdId, Guid? authorId, Guid? lcaOwnerId)
        {
            this.epdId = epdId;

            if (authorId.HasValue == false && lcaOwnerId.HasValue == false)
            {
                throw new ArgumentException();
            }

            this.authorId = authorId;
            this.lcaOwnerId = lcaOwnerId;

            // Choose the title before data is replaced, since a null argument marks a new contact.
            this.Title = data != null ? LocalizationHelper.GetLocalizedString("ContactManagement_Editor_Title_Edit") : LocalizationHelper.GetLocalizedString("ContactManagement_Editor_Title_New");

            if (data == null)
            {
                this.createNew = true;
                data = new LegalPersonPoco();
            }

            this.contactInfoId = data.ContactInfoId;
            this.contact = new LegalPersonWrapper(data);

            // OK stays disabled until the wrapped contact validates, and while any action has the
            // dialog disabled.
            this.OkCommand = new RelayCommand(async () => await this.SubmitRequest(), () => this.IsEnabled && this.contact.IsValid);

            this.CancelCommand = new RelayCommand(async () => await this.Cancel(), () => this.IsEnabled);

            this.SelectNewAuthorLogoCommand = new RelayCommand(async () => await this.ChangeLogo(), () => this.contact != null && this.IsEnabled);

            this.editor = new ContactEditor
                               {
                                   DataContext = this.contact,
                                   OkButton = { Command = this.OkCommand },
                                   CancelButton = { Command = this.CancelCommand },
                                   ChangeLogoCommand = this.SelectNewAuthorLogoCommand
                               };

            this.Content = this.editor;
        }

        #endregion

        #region Public Properties

        public RelayCommand CancelCommand { get; }

        public RelayCommand OkCommand { get; }

        public RelayCommand SelectNewAuthorLogoCommand { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Disposes only the three commands. A second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.CancelCommand?.Dispose();
            this.OkCommand?.Dispose();
            this.SelectNewAuthorLogoCommand?.Dispose();

            this.disposed = true;
        }

        #endregion

        #region Methods

        private async Task Cancel()
        {
            this.IsEnabled = false;

            await DialogManager.HideMetroDialogAsync(MainWindow.Instance, this);
        }

        /// <summary>
        ///     Called when the the current user wants change the contact logo.
        /// </summary>
        private async Task ChangeLogo()
        {
            // Disabled during the picker so no command can run concurrently.
            this.IsEnabled = false;

            try
            {
                // The callback writes the image key into the contact's Logo. The returned value is
                // then read from disk as the upload file.
                string change = await EditViewModel.Instance.ChangeImage(key => this.contact.Logo = key);
                this.imageData = File.ReadAllBytes(change);
                this.logoName = Path.GetFileName(change);
            }
            catch (Exception ex)
            {
                // On failure the earlier imageData and logoName stay in place; the exception is
                // only logged.
                ClientEventSource.Log.OnSelectNewAuthorLogoFailed(ex);
            }
            finally
            {
                this.IsEnabled = true;
                // Forces the commands to re-evaluate CanExecute now that IsEnabled is back on.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        ///     Called when the user confirms his update request in the
        ///     <see cref="ContactEditorDialog" />.
        /// </summary>
        private async Task SubmitRequest()
        {
            // Guards against a direct call while invalid, beyond the OK command's own check.
            if (this.contact?.IsValid != true)
            {
                return;
            }

            // Example: with no data given and logo "a.png" picked, the request is type New with a
            // new Id and Logo "a.png".
            ContactModificationRequestPoco request = new ContactModificationRequestPoco
                                                         {
                                                             Epd2LanguageId = this.epdId,
                                                             LcaAuthorId = this.authorId,
                                                             DeclarationOwnerId = this.lcaOwnerId,
                                                             ContactInfoId = this.contactInfoId,
                                                             Name = this.contact.Name,
                                                             Id = this.createNew ? Guid.NewGuid() : this.contact.Id,
                                                             City = this.contact.City,
                                                             Comment = this.editor.Comment,
                                                             Country = this.contact.Country,
                                                             ContactModificationRequestType = this.createNew ? ContactModificationRequestType.New : ContactModificationRequestType.Modification,
                                                             Email = this.contact.Email,
                                                             Fax = this.contact.Fax,
                                                             HouseNumber = this.contact.HouseNumber,
                                                             Logo = this.logoName ?? this.contact.Logo,
                                                             Phone = this.contact.Phone,
                                                             PostalCode = this.contact.PostalCode,
                                                             Street = this.contact.Street,
                                                             Website = this.contact.Website
                                                         };

            this.IsEnabled = false;

            try
            {
                this.editor.Mode = ContactEditorMode.Busy;

                // Keeps the Busy state on screen for at least one second before the service call.
                await Task.Delay(1000);

                EpdResultType result = await EpdContactService.Instance.AddContactModificationRequestAsync(request, this.imageData);

                switch (result)
                {
                    case EpdResultType.Succeeded:
                        this.editor.Mode = ContactEditorMode.Successful;
                        await Task.Delay(5000);
                        break;
                    case EpdResultType.InvalidData:
                    case EpdResultType.UserNotAuthorized:
                    case EpdResultType.Failed:
                    case EpdResultType.DatabaseSaveChangesError:
                    case EpdResultType.NotFound:
                    case EpdResultType.AuthorNotFound:
                        this.editor.Mode = ContactEditorMode.Faulted;
                        this.editor.Message = $"Fault reason: {result}";
                        await Task.Delay(5000);
                        break;
                    // Any other result throws. The catch below then shows that exception as the
                    // fault message.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Both the success and the failure path close the dialog after their five-second
                // message.
                await DialogManager.HideMetroDialogAsync(MainWindow.Instance, this);
            }
            catch (Exception ex)
            {
                this.editor.Message = ex.ToString();
                this.editor.Mode = ContactEditorMode.Faulted;
                await Task.Delay(5000);

                await DialogManager.HideMetroDialogAsync(MainWindow.Instance, this);
            }
            finally
            {
                // Re-enables the dialog even after it has been hidden.
                this.IsEnabled = true;
            }
        }

        #endregion
    }
}
