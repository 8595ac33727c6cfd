/*
 * One row of the document users table. It combines a user's role and permission flags with
 * tooltips for the edit and delete buttons. Each tooltip checks its conditions in a fixed order:
 * login, then whether the row came from the server, then the specific rights. It returns the first
 * matching message, or null when the button is usable.
 */
using System;
using Talsara.Localization;
using Lie.Client.ViewModels;

namespace Lie.Client.Domain
{
    public class DocumentUsersTableEntry
    {
        public Guid UserId { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Role { get; set; }

        public bool CanEdit { get; set; }

        public bool CanDelete { get; set; }

        public bool IsInvited { get; set; }

        public bool IsRequested { get; set; }

        public bool IsResponsiblePerson { get; set; }

        /// <summary>
        /// The edit button is hidden for users who are still only invited or requested, and shown
        /// only for confirmed members.
        /// </summary>
        public bool ShowEditButton
        {
            get
            {
                return !IsRequested && !IsInvited;
            }
        }

        /// <summary>
        /// The getter is private, so the flag can be set from outside but is read only by the
        /// tooltips. It defaults to false, which yields the download-required message until it is
        /// set.
        /// </summary>
        public bool LoadedFromServer { private get; set; }

        public string TooltipEditButton
        {
            get
            {
                // Login is tested first, so a logged-out user sees only that message even when the
                // row also lacks rights.
                if (!MainViewModel.Instance.IsLoggedIn)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipEditNotLoggedIn);
                }
                if (!LoadedFromServer)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipEditDownloadFromServerRequired);
                }
                if (!CanEdit)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipEditNoRights);
                }
                return null;
            }
        }

        public string TooltipDeleteButton
        {
            get
            {
                if (!MainViewModel.Instance.IsLoggedIn)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipDeleteNotLoggedIn);
                }
                if (!LoadedFromServer)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipDeleteDownloadFromServerRequired);
                }
                // The responsible person is checked before CanDelete, so this explanation wins
                // even when the user also lacks delete rights.
                if (IsResponsiblePerson)
                {
                    string message = LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipDeleteIsResponsiblePerson);
                    string responsiblePerson = LocalizationHelper.GetLocalizedString(() => Resources.EpdRoleTypeResponsiblePerson);
                    // The localized role name for a responsible person is inserted into the
                    // message's format placeholder.
                    return string.Format(message, responsiblePerson);
                }
                if (!CanDelete)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentUsersEditorTooltipDeleteNoRights);
                }
                return null;
            }
        }
    }
}
