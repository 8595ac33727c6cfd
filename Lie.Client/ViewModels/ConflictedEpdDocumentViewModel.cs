/*
 * Wraps an EpdDocumentPoco so one EPD document can be shown read-only in a conflict view. Most
 * properties pass values straight through from the poco. Status, language and declaration type are
 * turned into localized text, and image paths are built by joining the asset folder with the
 * poco's file names. A handler on the localization change event raises change notifications for
 * those three localized properties, so bound text follows a language switch.
 */
namespace Lie.Client.ViewModels
{
    using System;
    using System.Globalization;
    using System.IO;
    using Talsara.EventArgs;
    using Talsara.Localization;
    using Talsara.UI;
    using VeldaZo;
    using VeldaZo.Enums;

    public class ConflictedEpdDocumentViewModel : ObservableObject
    {
        private readonly EpdDocumentPoco epdDocumentPoco;
        private readonly string assetFolder;
        
        /// <summary>
        /// The poco must not be null because every property reads from it; assetFolder may be null
        /// or blank, and then every image path property returns null.
        /// </summary>
        public ConflictedEpdDocumentViewModel(EpdDocumentPoco poco, string assetFolder)
        {
            if (poco == null)
            {
                throw new ArgumentNullException("poco");
            }

            this.epdDocumentPoco = poco;
            LocalizationHelper.LocalizationChanged += LocalizationHelperOnLocalizationChanged;
            this.assetFolder = assetFolder;
        }

        public string ProductName
        {
            get { return epdDocumentPoco.ProductName; }
            // Assignments are discarded, so the value always comes from the poco.
            set { }
        }

        public string ManufacturerName
        {
            get { return epdDocumentPoco.ManufacturerName; }
            set { }
        }

        public string Status
        {
            // The resource key is built from the status text: a status that prints as X gives the
            // key EpdStateX.
            get { return LocalizationHelper.GetLocalizedString(string.Format("EpdState{0}", epdDocumentPoco.Status)); }
        }

        public string DeclarationNumber
        {
            get { return epdDocumentPoco.DeclarationNumber; }
        }

        public string Language
        {
            get
            {
                // The LCID becomes a culture name, which is turned into a resource key: 1031 gives
                // de-DE, which becomes LanguageNameDE_DE.
                var culture = new CultureInfo(epdDocumentPoco.LCID);

                return LocalizationHelper.GetLocalizedString(String.Format("LanguageName{0}", culture.Name.Replace('-', '_').ToUpperInvariant()));
            }
        }

        public DateTime? PublishingDate
        {
            get { return epdDocumentPoco.PublishingDate; }
        }

        public DateTime? ExpiresDate
        {
            get { return epdDocumentPoco.ExpiresDate; }
        }

        public string PcrName
        {
            get { return epdDocumentPoco.PcrName; }
        }

        public string DeclarationType
        {
            get
            {
                // Only CoreEpd has its own text; every other declaration type is shown with the
                // IBU EPD text.
                switch (epdDocumentPoco.DeclarationType)
                {
                    case VeldaZo.Enums.DeclarationType.CoreEpd:
                        return LocalizationHelper.GetLocalizedString(() => Resources.DeclarationType_CoreEpd);
                    default:
                        return LocalizationHelper.GetLocalizedString(() => Resources.DeclarationType_IbuEpd);
                }
            }
        }


        public bool OptionEcoEpd
        {
            get { return epdDocumentPoco.OptionEcoEpd; }
        }

        public UserPoco Inspector
        {
            get { return epdDocumentPoco.Inspector; }
        }

        public string TitleImage
        {
            get { return null; }
        }

        public string TitleImageSmall
        {
            get { return null; }
        }

        public string HeadlineImage
        {
            get { return null; }
        }

        public string TitleImagePath
        {
            get
            {
                // Each image path property returns a path only when both the asset folder and the
                // poco's file name are non-blank; Path.Combine then joins them, so folder assets
                // and name title.png give assets\title.png.
                if (!string.IsNullOrWhiteSpace(assetFolder) && !string.IsNullOrWhiteSpace(epdDocumentPoco.TitleImage))
                {
                    return Path.Combine(assetFolder, epdDocumentPoco.TitleImage);
                }

                return null;
            }
        }

        public string TitleImageSmallPath
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(assetFolder) && !string.IsNullOrWhiteSpace(epdDocumentPoco.TitleImageSmall))
                {
                    return Path.Combine(assetFolder, epdDocumentPoco.TitleImageSmall);
                }

                return null;
            }
        }

        public string EcoLogoPath
        {
            get
            {
                // The eco logo depends only on the asset folder and not on the poco, so it has a
                // path whenever the folder is set.
                if (!string.IsNullOrWhiteSpace(assetFolder))
                {
                    return Path.Combine(assetFolder, "logo_eco_platform.png");
                }

                return null;
            }
        }

        public string HeadlineImagePath
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(assetFolder) && !string.IsNullOrWhiteSpace(epdDocumentPoco.HeadlineImage))
                {
                    return Path.Combine(assetFolder, epdDocumentPoco.HeadlineImage);
                }

                return null;
            }
        }

        private void LocalizationHelperOnLocalizationChanged(object sender, ObjectEventArgs<CultureInfo> objectEventArgs)
        {
            this.OnPropertyChanged(() => this.DeclarationType);
            this.OnPropertyChanged(() => this.Language);
            this.OnPropertyChanged(() => this.Status);
        }
    }
}
