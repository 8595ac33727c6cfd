/*
 * One row of the document attachments table, holding plain attachment data set by its creator. The
 * tooltip properties explain why a button is unavailable: missing login is reported first, then
 * missing rights. Each returns null when the action is allowed, so no tooltip is shown.
 */
using Talsara.Localization;
using Lie.Client.ViewModels;
using System;

namespace Lie.Client.Domain
{
    public class DocumentAttachmentsTableEntry
    {
        public Guid Id { get; set; }

        public string FileName { get; set; }

        public string Description { get; set; }

        public bool IsPublic { get; set; }

        /// <summary>
        /// CanDelete decides the rights message for both the edit and the delete tooltip. There is
        /// no separate edit right.
        /// </summary>
        public bool CanDelete { get; set; }
        public bool CanDownload { get; set; }

        public string TooltipDownload
        {
            get
            {
                // The download tooltip checks only the login, and CanDownload does not affect it.
                if (!MainViewModel.Instance.IsLoggedIn)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentsEditorTooltipDownloadLoginRequired);
                }

                return null;
            }
        }

        public string TooltipEdit
        {
            get
            {
                if (!MainViewModel.Instance.IsLoggedIn)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentsEditorTooltipEditLoginRequired);
                }
                if (!CanDelete)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentsEditorTooltipEditNoRights);
                }
                return null;
            }
        }

        public string TooltipDelete
        {
            get
            {
                if (!MainViewModel.Instance.IsLoggedIn)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentsEditorTooltipDeleteLoginRequired);
                }
                if (!CanDelete)
                {
                    return LocalizationHelper.GetLocalizedString(() => Resources.DocumentAttachmentsEditorTooltipDeleteNoRights);
                }
                return null;
            }
        }
    }
}
