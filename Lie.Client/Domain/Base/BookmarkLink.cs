/*
 * Base class for a Word bookmark bound to its typed bookmark data and owning EPD document. It adds
 * comment entry, sorted comment display, an inspector verification flag, and conflict state.
 * ConflictedBookmarkData holds another copy of the data when a conflict is detected. It also hides
 * the comment dialog, and DiscardChanges resolves it. Derived classes decide what a conflict is
 * through CheckForConflicts.
 */
namespace Lie.Client.Domain.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using Aspose.Words;

    using Talsara.UI.Commands;

    using VeldaZo;
    using VeldaZo.Enums;

    using Lie.Client.OnlineServices;
    using Lie.Client.ViewModels;

    public abstract class BookmarkLink<TPoco> : BookmarkLink, ICheckForConflicts<TPoco>, IMayHaveConflicts
        where TPoco : BookmarkPoco
    {
        #region Fields

        private ICommand addCommentCommand;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Poco must not be null; the base constructor receives the bookmark and document first.
        /// </summary>
        protected BookmarkLink(Bookmark bookmark, TPoco poco, EpdDocument document)
            : base(bookmark, document)
        {
            if (poco == null)
            {
                throw new ArgumentNullException("poco");
            }

            this.BookmarkData = poco;
        }

        #endregion

        #region Public Properties

        public TPoco BookmarkData { get; private set; }

        /// <summary>
        /// Created once on first access and returns null after disposal. The command runs only
        /// while the link is Enabled.
        /// </summary>
        public ICommand AddCommentCommand
        {
            get
            {
                if (this.Disposed)
                {
                    return null;
                }

                return this.addCommentCommand ?? (this.addCommentCommand = new RelayCommand(this.AddComment, () => this.Enabled));
            }
        }

        /// <summary>
        /// Gets the most recent comment first.
        /// </summary>
        public IEnumerable<CommentPoco> SortedComments => this.BookmarkData.CommentStack.Comments.OrderByDescending(it => it.Created);

        /// <summary>
        /// Null means no conflict. A non-null value suppresses the comment dialog until
        /// DiscardChanges clears it.
        /// </summary>
        public TPoco ConflictedBookmarkData
        {
            get { return this.Get(() => this.ConflictedBookmarkData); }
            protected set { this.SetAndRaisePropertyChanged(value, () => this.ConflictedBookmarkData); }
        }

        [Talsara.Attributes.DependsOn(nameof(IsBeingEdited))]
        [Talsara.Attributes.DependsOn(nameof(ConflictedBookmarkData))]
        public bool ShowAddCommentDialog => this.IsBeingEdited && Authentication.AuthenticatedUserId != Guid.Empty && this.ConflictedBookmarkData == null;

        public bool IsVerified
        {
            get => this.BookmarkData.IsVerified;

            set
            {
                this.BookmarkData.IsVerified = value;
                // Raises the change for BookmarkData, not IsVerified, so bindings that go through
                // BookmarkData refresh.
                this.OnPropertyChanged(() => this.BookmarkData);
            }
        }

        [Talsara.Attributes.DependsOn(nameof(IsBeingEdited))]
        public bool ShowVerifyCheckbox
        {
            get
            {
                // Only a document in InVerification offers the checkbox; add more states
                // to this set to widen that.
                HashSet<EpdStatus> validStateValues = new HashSet<EpdStatus>
                                                          {
                                                              EpdStatus.InVerification,
                                                          };

                if (validStateValues.Contains(this.Document.Data.Status) == false)
                    return false;

                // Even in InVerification, the checkbox appears only while editing and only for the
                // "Inspector" role.
                return (this.IsBeingEdited && (Authentication.AuthenticatedRole == "Inspector"));
            }
        }

        #endregion

        #region Public Methods and Operators

        public abstract bool CheckForConflicts(TPoco poco);

        /// <summary>
        /// Takes over the conflicting copy's LastChangedDate and clears the conflict.
        /// ConflictedBookmarkData must be non-null when this runs.
        /// </summary>
        public override void DiscardChanges()
        {
            this.BookmarkData.LastChangedDate = this.ConflictedBookmarkData.LastChangedDate;
            this.ConflictedBookmarkData = default(TPoco);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Adds the entered comment to the bookmark's comments.
        /// </summary>
        private void AddComment()
        {
            // Blank or whitespace-only input adds nothing and leaves the text box as is.
            if (string.IsNullOrWhiteSpace(this.CommentForAdding))
            {
                return;
            }

            string text = this.CommentForAdding.Trim();
            Guid authorId = Authentication.AuthenticatedUserId;
            string authorName = MainViewModel.Instance.LoggedInFullname;

            // Stores the trimmed text with a UTC timestamp; SortedComments orders by that
            // timestamp, newest first.
            this.BookmarkData.CommentStack.Comments.Add(new CommentPoco { AuthorId = authorId, AuthorName = authorName, Created = DateTime.UtcNow, Text = text });
            this.CommentForAdding = null;
            // Both notifications are needed, since SortedComments is computed from BookmarkData
            // and has no change of its own.
            this.OnPropertyChanged(() => this.BookmarkData);
            this.OnPropertyChanged(() => this.SortedComments);
        }

        #endregion
    }
}
