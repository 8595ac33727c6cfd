/*
 * Drives a dialog that grants a user access in two steps. SearchUser checks the typed email and
 * looks it up through EpdAuthorisationService. A hit fills in the name, language and salutation
 * and sets ShowFoundUserData. A miss clears those values and sets ShowInputFields so they can be
 * typed in. Pressing OK runs AddUser on a worker task, which checks the input, sends a new
 * authorisation entry to the service, and then either closes the overlay and runs AfterAddAction
 * or reports the failure through ErrorMessage.
 */
using Talsara.Localization;
using Talsara.UI;
using Talsara.UI.Commands;
using VeldaZo;
using VeldaZo.Enums;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Lie.Client.OnlineServices;

namespace Lie.Client.ViewModels
{
  public class DocumentUserAddViewModel : OverlayDialogViewModel
  {
    #region Fields
    /// <summary>
    /// Created on first read of SearchUserCommand and reused after that.
    /// </summary>
    private ICommand searchUserCommand;
    #endregion Fields

    #region Constructors
    public DocumentUserAddViewModel()
    {
      Title = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextTitle);
      DialogOptions = DialogOptions.Ok | DialogOptions.Cancel;
    }
    #endregion Constructors

    #region Properties

    #region Public properties

    /// <summary>
    /// Only the caller sets this, since the getter is private; the lookup uses it and it is copied
    /// into the new entry.
    /// </summary>
    public int Epd2LanguageId { private get; set; }

    public EpdRoleType EpdRole
    {
      get { return Get<EpdRoleType>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    /// <summary>
    /// Filled only by a successful search; a failed search sets it to Guid.Empty, and that value is
    /// sent for a user who was not found.
    /// </summary>
    private Guid UserId { get; set; }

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

    /// <summary>
    /// Starts false along with ShowInputFields; AddUser reads "both false" as "no search has run
    /// yet".
    /// </summary>
    public bool ShowFoundUserData
    {
      get { return Get<bool>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public bool ShowInputFields
    {
      get { return Get<bool>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public string LanguageCodeDisplay
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public string LanguageCodeSelection
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public string SalutationDisplay
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public string ErrorMessage
    {
      get { return Get<string>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public GenderType SalutationSelection
    {
      get { return Get<GenderType>(); }
      set { SetAndRaisePropertyChanged(value); }
    }

    public Action AfterAddAction { get; set; }

    /// <summary>
    /// Builds a new dictionary on every read and offers only ReadOnly, Editor and Administrator, so
    /// a new user can't be given any other role here.
    /// </summary>
    public static IDictionary<EpdRoleType, string> EpdRoleValues
    {
      get
      {
        IDictionary<EpdRoleType, string> result = new Dictionary<EpdRoleType, string>();

        result.Add(EpdRoleType.ReadOnly, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeReadOnly));
        result.Add(EpdRoleType.Editor, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeEditor));
        result.Add(EpdRoleType.Administrator, LocalizationHelper.GetLocalizedString<string>(() => Resources.EpdRoleTypeAdministrator));

        return result;
      }
    }

    /// <summary>
    /// Keys are culture codes in the hyphenated form that LanguageCodeSelection holds after a
    /// search, e.g. "en-GB".
    /// </summary>
    public static IDictionary<string, string> Languages
    {
      get
      {
        IDictionary<string, string> result = new Dictionary<string, string>();

        result.Add("de-DE", LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextLanguage_deDE));
        result.Add("en-GB", LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextLanguage_enGB));

        return result;
      }
    }
    #endregion Public properties

    #region Commands

    public ICommand SearchUserCommand
    {
      get { return searchUserCommand ?? (searchUserCommand = new RelayCommand(SearchUser)); }
    }

    #endregion Commands

    #endregion Properties

    #region Methods

    #region Public methods

    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// AddUser runs on a worker task, so the service call does not block the caller; the catch is
    /// the only place its exceptions reach the user, by showing their message.
    /// </summary>
    protected override void OkCommandExecute()
    {
      Task.Run(() =>
      {
        try
        {
          AddUser();
        }
        catch (Exception ex)
        {
          ErrorMessage = ex.Message;
        }
      });
    }

        #endregion Protected methods

        #region Private methods

        private void SearchUser()
        {
            // Clears any earlier error so a stale message does not stay next to a new result.
            ErrorMessage = string.Empty;

            if (string.IsNullOrWhiteSpace(Email))
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorValidEmail);
                return;
            }

            if (!Regex.IsMatch(Email, @"^\S+@\S+\.\S+$"))
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorValidEmail);
                return;
            }

            // The lookup is scoped to Epd2LanguageId; null means no entry was found for this
            // email.
            EpdAuthorisationListEntryPoco epd = EpdAuthorisationService.Instance.CheckEpdAuthorisationEmail(Epd2LanguageId, Email);

            if (epd != null)
            {
                Email = epd.Email;
                Firstname = epd.FirstName;
                Lastname = epd.LastName;
                UserId = epd.UserId;
                // Builds the resource key suffix from the culture code: "en-GB" becomes "enGB",
                // and the regex upper-cases the second pair of each four-character run, so "de-de"
                // becomes "deDE", giving "DocumentUserAddTextLanguage_deDE".
                string languageCode = epd.LanguageCode.Replace("-", "");
                languageCode = Regex.Replace(languageCode, @"(.{2})(.{2})", m => m.Groups[1].Value + m.Groups[2].Value.ToUpper());
                string languageDisplay = LocalizationHelper.GetLocalizedString(string.Format("DocumentUserAddTextLanguage_{0}", languageCode));

                // Falls back to the English language label when there is no resource for the
                // returned code.
                if (string.IsNullOrEmpty(languageDisplay))
                {
                    languageDisplay = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextLanguage_enGB);
                }

                LanguageCodeDisplay = languageDisplay;
                // The selection keeps the hyphenated code as returned, while only the display text
                // uses the converted key.
                LanguageCodeSelection = epd.LanguageCode;
                SalutationSelection = epd.Gender;
                // Reuses the variable to look up the salutation label by the gender's enum name,
                // with no fallback if that key has no text.
                languageDisplay = LocalizationHelper.GetLocalizedString(string.Format("DocumentUserAddLabelGender{0}", epd.Gender));
                SalutationDisplay = languageDisplay;
                ShowFoundUserData = true;
                ShowInputFields = false;
            }
            else
            {
                // No match, so the values from an earlier hit are cleared and the user switches to
                // typing the details in; Email is kept as entered.
                Firstname = string.Empty;
                Lastname = string.Empty;
                UserId = Guid.Empty;
                LanguageCodeDisplay = string.Empty;
                SalutationSelection = GenderType.None;
                ShowFoundUserData = false;
                ShowInputFields = true;
            }
        }

        private void AddUser()
        {
            // Forces at least one search before adding, because that is the only step that sets
            // either flag.
            if (!ShowInputFields && !ShowFoundUserData)
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorSearchOnce);
                return;
            }

            if (EpdRole == global::VeldaZo.Enums.EpdRoleType.None)
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorSelectRole);
                return;
            }

            // The email is checked again because it may have been edited after the search.
            if (!ValidateEmail(Email))
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorValidEmail);
                return;
            }

            if (SalutationSelection == global::VeldaZo.Enums.GenderType.None)
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorSelectSalutation);
                return;
            }

            if (string.IsNullOrWhiteSpace(Firstname)
              || string.IsNullOrWhiteSpace(Lastname))
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorCompleteName);
                return;
            }

            if (string.IsNullOrWhiteSpace(LanguageCodeSelection))
            {
                ErrorMessage = LocalizationHelper.GetLocalizedString<string>(() => Resources.DocumentUserAddTextErrorSelectLanguage);
                return;
            }

            // For a user typed in by hand, UserId is still Guid.Empty at this point.
            EpdAuthorisationListEntryPoco epdAuthorisation = new EpdAuthorisationListEntryPoco
            {
                UserId = UserId,
                Email = Email,
                FirstName = Firstname,
                LastName = Lastname,
                Epd2LanguageId = Epd2LanguageId,
                EpdRole = EpdRole,
                Gender = SalutationSelection,
                LanguageCode = LanguageCodeSelection
            };

            AddAuthorisationResultType result = EpdAuthorisationService.Instance.AddEpdAuthorisation(epdAuthorisation);

            // The overlay closes before the callback runs, so AfterAddAction runs once the dialog
            // is already dismissed.
            if (result == AddAuthorisationResultType.Success)
            {
                OnCloseOverlayRequested();
                AfterAddAction?.Invoke();
            }
            else
            {
                // Turns the result's enum name into a resource key, e.g.
                // "DocumentUserAddTextError" plus the value name; if there is no text for it, the
                // raw result is shown instead.
                string localizedText = LocalizationHelper.GetLocalizedString($"DocumentUserAddTextError{result}");

                if (!string.IsNullOrWhiteSpace(localizedText))
                {
                    ErrorMessage = localizedText;
                }
                else
                {
                    ErrorMessage = $"Unknown result type: ({result})";
                }
            }
        }

        /// <summary>
        /// Uses the same pattern and blank check as SearchUser, so AddUser rejects exactly what a
        /// search would reject.
        /// </summary>
        private static bool ValidateEmail(string email)
        {
            return (!(string.IsNullOrWhiteSpace(email)) && Regex.IsMatch(email, @"^\S+@\S+\.\S+$"));
        }

        #endregion Private methods

        #endregion Methods
    }
}
