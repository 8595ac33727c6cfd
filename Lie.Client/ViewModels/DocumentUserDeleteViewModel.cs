/*
 * Asks the user to confirm removing one user's authorisation. The caller sets UserId,
 * Epd2LanguageId and the names before showing it, and Message puts FullName into the localized
 * text. On OK the delete runs at once on the calling thread, the overlay closes, and
 * AfterDeleteAction runs.
 */
using Talsara.Localization;
using Talsara.UI;
using VeldaZo.Enums;
using System;
using System.Linq.Expressions;
using Lie.Client.OnlineServices;

namespace Lie.Client.ViewModels
{
  public class DocumentUserDeleteViewModel : OverlayDialogViewModel
  {
    #region Constructors
    public DocumentUserDeleteViewModel()
    {
      Title = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserDeleteTextTitle);
      DialogOptions = DialogOptions.Ok | DialogOptions.Cancel;
    }
    #endregion Constructors

    #region Properties
    public Guid UserId { get; set; }
    public int Epd2LanguageId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string FullName
    {
      // With both names unset this yields a single space.
      get { return $"{FirstName} {LastName}"; }
    }

    public Action AfterDeleteAction { get; set; }

    public string Message
    {
      get { return string.Format(LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserDeleteTextMessage), FullName); }
    }
    #endregion Properties

    #region Methods

    protected override void OkCommandExecute()
    {
      // There is no result check or catch here, so an exception from the service stops the steps
      // that close the dialog and run the callback.
      EpdAuthorisationService.Instance.DeleteEpdAuthorisation(Epd2LanguageId, UserId);
      OnCloseOverlayRequested();
      AfterDeleteAction?.Invoke();
    }
    #endregion Methods
  }
}
