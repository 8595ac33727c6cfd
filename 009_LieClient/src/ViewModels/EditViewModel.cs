namespace Lie.Client.ViewModels
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Talsara.Starter.Wpf.ViewModels.Base;
    using Talsara.Wpf.Tools;
    using Lie.Client.Domain;

    /// <summary>
    /// The edit page of the open document.
    /// </summary>
    public class EditViewModel : PageViewModel
    {
        public const string PAGE_NAME = "Edit";

        private static EditViewModel _instance;

        /// <summary>
        /// Positions of the tabs in the edit view, set by the view once it is loaded.
        /// </summary>
        public static int TabIndexChapters { get; set; }

        public static int TabIndexDeclarationOwners { get; set; }

        public static int TabIndexCreators { get; set; }

        public static int TabIndexDocumentProperties { get; set; }

        public static int TabIndexLcaTable { get; set; }

        public static int TabIndexDocumentUsers { get; set; }

        public static int TabIndexAttachments { get; set; }

        public static EditViewModel Instance
        {
            get { return _instance ?? (_instance = new EditViewModel()); }
        }

        public EpdDocument Document
        {
            get { return this.Get(() => this.Document); }
            set { this.SetAndRaisePropertyChanged(value, () => this.Document); }
        }

        /// <summary>
        /// Lets the user pick an image, copies it into the document's assets and hands its asset key
        /// to setKey. Returns the picked file's path, or null when nothing was picked.
        /// </summary>
        public Task<string> ChangeImage(Action<string> setKey)
        {
            return Task.Run(() =>
            {
                string fileName = DialogHelper.GetOpenFilename("png|jpg|jpeg|gif|bmp");
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return null;
                }

                string key = Path.GetFileName(fileName);
                this.Document.DocumentContainer.AddAsset(key, fileName);
                setKey(key);
                return fileName;
            });
        }
    }
}
