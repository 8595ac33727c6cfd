/*
 * Changes the role of an existing authorisation. The caller sets the ids, Email, OriginalEpdRole
 * and IsCurrentUserResponsiblePerson, and EpdRoleValues builds the role choices from the last two.
 * OK runs SaveUser on a worker task, which closes without a service call if the role is unchanged.
 * Otherwise it stores the change and either closes and runs AfterSaveAction, or shows the
 * service's ResultText.
 */
using Talsara.Localization;
using Talsara.UI;
using VeldaZo;
using VeldaZo.Enums;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Lie.Client.OnlineServices;

namespace Lie.Client.ViewModels
{
  public class DocumentUserEditViewModel : OverlayDialogViewModel
  {
    #region Constructors
    public DocumentUserEditViewModel()
    {
      Title = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserEditTextTitle);
      DialogOptions = DialogOptions.Ok | DialogOptions.Cancel;
    }
    #endregion Constructors

    #region Properties

    #region Public properties

    public int EpdAuthorisationId { get; set; }
    public int Epd2LanguageId { get; set; }
    public Guid UserId { get; set; }

    public string Firstname
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public string Lastname
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public string Email
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public EpdRoleType EpdRole
    {
      get { return Get<EpdRoleType>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    /// <summary>
    /// Serves both as the baseline for detecting a change and as the input that limits the role
    /// list.
    /// </summary>
    public EpdRoleType OriginalEpdRole { get; set; }

    public string ErrorMessage
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public bool IsCurrentUserResponsiblePerson { get; set; }

    /// <summary>
    /// The three normal roles are offered unless the entry is already ResponsiblePerson, and
    /// ResponsiblePerson is added for a responsible current user or when the list would be empty.
    /// So an original ResponsiblePerson edited by someone else gets only that one entry, and an
    /// Editor edited by a responsible user gets four.
    /// </summary>
    public IDictionary<EpdRoleType, string> EpdRoleValues
    {
      get
      {
        IDictionary<EpdRoleType, string> result = new Dictionary<EpdRoleType, string>();

        if (OriginalEpdRole != EpdRoleType.ResponsiblePerson)
        {
          result.Add(EpdRoleType.ReadOnly, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeReadOnly));
          result.Add(EpdRoleType.Editor, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeEditor));
          result.Add(EpdRoleType.Administrator, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeAdministrator));
        }

        if (IsCurrentUserResponsiblePerson || result.Count == 0)
        {
          result.Add(EpdRoleType.ResponsiblePerson, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeResponsiblePerson));
        }

        return result;
      }
    }

    public Action AfterSaveAction { get; set; }
    #endregion Public properties
    #endregion Properties

    #region Methods

    #region Public methods

    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// Runs off the calling thread like the add dialog, and exception messages end up in
    /// ErrorMessage.
    /// </summary>
    protected override void OkCommandExecute()
    {
      Task.Run(() =>
      {
        try
        {
          SaveUser();
        }
        catch (Exception ex)
        {
          ErrorMessage = ex.Message;
        }
      });
    }

    #endregion Protected methods

    #region Private methods

    private void SaveUser()
    {
      // Nothing changed, so the dialog closes without storing and AfterSaveAction is not run.
      if (OriginalEpdRole == EpdRole)
      {
        OnCloseOverlayRequested();
        return;
      }

      // Only the ids, email and new role are sent; the names are not part of the update.
      EpdAuthorisationListEntryPoco epdAuthorisation = new EpdAuthorisationListEntryPoco
      {
        Id = EpdAuthorisationId,
        Epd2LanguageId = Epd2LanguageId,
        UserId = UserId,
        Email = Email,
        EpdRole = EpdRole
      };

      VeldaZo.Objects.EpdAuthorisationStoreResult result = EpdAuthorisationService.Instance.StoreEpdAuthorisation(epdAuthorisation);

      // Both success codes count as success; any other code shows the service's text and leaves
      // the dialog open.
      if (result.Result == EpdResultType.Succeeded || result.Result == EpdResultType.SuccessLockingRemoved)
      {
        OnCloseOverlayRequested();
        AfterSaveAction?.Invoke();
      }
      else
      {
        ErrorMessage = result.ResultText;
      }
    }
    #endregion Private methods
    #endregion Methods
  }
}
