/*
 * Provides the shared base for the client's main window view model, which chooses and persists the
 * UI culture and decides whether the window may close. At construction, the culture tag last saved
 * in settings is looked up among the available cultures and assigned through SelectedLocalization.
 * That setter updates the thread and helper cultures, saves the tag and asks the current page and
 * the base class to refresh. OnWindowClosing checks the current page's possibly dirty item and,
 * when it has changes, asks the user whether to save, discard or stay.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Talsara.Localization;
using Lie.Client.Properties;
using Talsara.Starter.Wpf.Dialogs;
using Talsara.Starter.Wpf.ViewModels.Base;
using Talsara.UI;
using Talsara.UI.Commands;
using Talsara.Wpf;

namespace Lie.Client.ViewModels.Base
{
	public abstract class MainViewModelBase : NavigatingViewModel
	{
		#region Constructors
		protected MainViewModelBase()
		{
			InitializeLocalization();
			Enabled = true;
		}
		#endregion

		#region Public Constants

		public const string CULTURE_INFO_NAME_GERMAN = "de-DE";
		public const string CULTURE_INFO_NAME_ENGLISH = "en-GB";
		public const string EMAIL_REGULAR_EXPRESSION = @"^\S+@\S+\.\S+$";
		#endregion

		#region Commands
		public ICommand SelectLocalizationCommand
		{
			get
			{
				// A new command is built on every read. It runs only while Enabled is true and
				// selects the available culture whose IETF tag equals the parameter.
				return new RelayCommand<string>((string ci) =>
					{
						SelectedLocalization = AvailableLocalizations.SingleOrDefault(c => c.IetfLanguageTag == ci);
					}, (string ci) => Enabled);
			}
		}
        #endregion

        #region Actions

	    public async Task<bool> OnWindowClosing()
	    {
            var page = CurrentPage;

            // if current page is null, then we can close
            if (page == null)
            {
                return true;
            }

            // check if current dirty item is dirty, if not, we can close
	        var dataWrapper = page.MaybeDirtyItem;
	        if (dataWrapper == null)
	        {
                return true;
	        }
	        if (!dataWrapper.IsDirty)
	        {
                return true;
            }

	        // When the item cannot be saved, its trimmed error text is shown in the dialog and the
	        // Yes button is disabled, so the user can only discard or cancel.
	        var canSave = page.CanSaveDirtyItem();
	        var error = canSave ? null : dataWrapper.Error;

	        // if a change is pending, ask the user what to do
	        var dialog = new StandardDialogViewModel
	        {
	            DialogOptions = DialogOptions.NoYesCancelCommands,
	            Text = "DialogUnsavedChangesYesNoCancel".GetLocalizedString(),
	            Title = "DialogUnsavedChangesTitle".GetLocalizedString(),
	            Icon = DialogIcon.Question,
                ValidationErrors = string.IsNullOrWhiteSpace(error) ? null : error.Trim(),
	            IsYesCommandEnabled = canSave
            };

	        await OnDialogRequested(dialog);

	        switch (dialog.DialogResult)
	        {
	            // if the user cancels, we must not close!
	            case DialogResult.Cancel:
	                return false;
	            // if the user chooses yes, save
	            case DialogResult.Yes:
                    // The save is awaited before true is returned, so the window closes only after
                    // the save finishes.
                    await page.SaveMaybeDirtyItem();
	                return true;
	            // if user chooses no, discard
	            case DialogResult.No:
	                return true;
	            // no answer (the wait for the dialog timed out): stay, keeping the changes
	            default:
	                return false;
	        }
        }

		public Task ShowOverlayAsync(OverlayDialogViewModel viewModel)
		{
		    return OnDialogRequested(viewModel);
        }
		#endregion

	    #region Public Properties

	    public CultureInfo SelectedLocalization
		{
			get { return selectedLocalization; }
			private set
			{
				// Culture state changes only when the value differs, but the steps below run on
				// every assignment, so reselecting the current culture still saves the setting and
				// refreshes the page.
				if (!Equals(selectedLocalization, value))
				{
					selectedLocalization = value;

					Thread.CurrentThread.CurrentUICulture = value;
					Thread.CurrentThread.CurrentCulture = value;
                    LocalizationHelper.CurrentCulture = value;
				}

				// The derived-class hook sees the new culture before the setting is saved and
				// before the page and base class are refreshed.
				OnLocalizationChanged(value);

				Settings.Default.LastSelectedLocalization = value.IetfLanguageTag;
				Settings.Default.Save();

				OnPropertyChanged(() => SelectedLocalization);

				OnLocalizationChanged();
			}
		}

		protected virtual IEnumerable<CultureInfo> AvailableLocalizations
		{
			get { return availableLocalizations; }
		}
		#endregion

		#region Protected / Private Methods
		/// <summary>
		/// Forwards the change to the page on display before the base class reacts.
		/// </summary>
		internal override void OnLocalizationChanged()
		{
			if (CurrentPage != null)
			{
				CurrentPage.OnLocalizationChanged();
			}

			base.OnLocalizationChanged();
		}

		protected virtual void OnLocalizationChanged(CultureInfo newLocalization)
		{
		}

		private void InitializeLocalization()
		{
			var lastCulture = Settings.Default.LastSelectedLocalization;
			// A stored tag such as de-DE picks German, while an unknown or empty tag yields null
			// and falls back to the first entry, English.
			var ci = AvailableLocalizations.SingleOrDefault(c => c.IetfLanguageTag == lastCulture);
			SelectedLocalization = ci ?? AvailableLocalizations.First();
		}
        #endregion

        #region Data Members

        private readonly IEnumerable<CultureInfo> availableLocalizations = new[]
        {
            new CultureInfo(CULTURE_INFO_NAME_ENGLISH),
            new CultureInfo(CULTURE_INFO_NAME_GERMAN)
        };

		private CultureInfo selectedLocalization;
		#endregion
	}
}
