namespace Lie.Client.Domain.Base
{
    using System.Collections.Generic;

    using Aspose.Words;

    using VeldaZo;

    /// <summary>
    /// An editable bookmark of the open document as the chapter tree shows it: its name, the text
    /// shown for it, its edit state and its conflict with the server's copy. BookmarkLink&lt;TPoco&gt;
    /// adds the stored data.
    /// </summary>
    public abstract class BookmarkLink : ObservableObjectWithDocumentUpdates, IBookmarkLinkContainer, IMayHaveConflicts
    {
        protected BookmarkLink(Bookmark bookmark, EpdDocument document)
        {
            this.Bookmark = bookmark;
            this.Document = document;
        }

        public Bookmark Bookmark { get; private set; }

        public EpdDocument Document { get; private set; }

        public string Name => this.Bookmark?.Name;

        /// <summary>
        /// A bookmark is its own only entry, so a chapter and a single bookmark are shown alike.
        /// </summary>
        public IEnumerable<BookmarkLink> Bookmarks => new[] { this };

        public virtual bool IsBeingEdited
        {
            get { return this.Get(() => this.IsBeingEdited); }
            set { this.SetAndRaisePropertyChanged(value, () => this.IsBeingEdited); }
        }

        /// <summary>
        /// Set while the bookmark's editor is scrolled out of view, so it is not drawn over other
        /// content.
        /// </summary>
        public bool HideHtmlEditor
        {
            get { return this.Get(() => this.HideHtmlEditor); }
            set { this.SetAndRaisePropertyChanged(value, () => this.HideHtmlEditor); }
        }

        public string CommentForAdding
        {
            get { return this.Get(() => this.CommentForAdding); }
            set { this.SetAndRaisePropertyChanged(value, () => this.CommentForAdding); }
        }

        public string DisplayName
        {
            get { return this.Get(() => this.DisplayName); }
            set { this.SetAndRaisePropertyChanged(value, () => this.DisplayName); }
        }

        /// <summary>
        /// Keeps DisplayName from being replaced through SetDisplayName, e.g. when a sub-heading's
        /// name stands for the bookmark.
        /// </summary>
        public bool LockDisplayName { get; set; }

        public bool ShowBookmarkIcon
        {
            get { return this.Get(() => this.ShowBookmarkIcon); }
            set { this.SetAndRaisePropertyChanged(value, () => this.ShowBookmarkIcon); }
        }

        public bool IsConflicted
        {
            get { return this.Get(() => this.IsConflicted); }
            set { this.SetAndRaisePropertyChanged(value, () => this.IsConflicted); }
        }

        public void SetDisplayName(string displayName)
        {
            if (this.LockDisplayName)
            {
                return;
            }

            this.DisplayName = displayName;
        }

        public abstract void AdoptServerVersion();

        public abstract void DiscardChanges();

        public abstract bool CheckForConflicts(BookmarkPoco poco);

        /// <summary>
        /// Writes the stored data into the document where it differs; the base has nothing of its
        /// own to write.
        /// </summary>
        public virtual void Sync()
        {
        }

        /// <summary>
        /// The editor's top within the tree item, if it differs from the default.
        /// </summary>
        public virtual double? GetEditorOffset()
        {
            return null;
        }
    }
}
