/*
 * Ties a Word bookmark to a text record and keeps the bookmark's HTML content in step with it.
 * Setting Text sanitizes the HTML, stores it in the record and starts a background rewrite of the
 * bookmark. One static write lock serializes those rewrites across all instances, and the newest
 * pending value of each instance is what gets written. Sync pushes stored text into the bookmark
 * when the two differ, and a conflicting server copy is held until AdoptServerVersion applies it
 * through the same setter. Each instance listens to the main window so the editor flags refresh,
 * and it unsubscribes on dispose.
 */
using Lie.Client.Domain.Base;
using Lie.Client.Tools;
using Lie.Legacy.Extensions;
using Ninject;
using System;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Aspose.Words;
using Talsara.Animations.Controls;
using Talsara.Attributes;
using Talsara.Services;
using Talsara.UI;
using Lie.Legacy;
using Lie.Legacy.Documents;
using Lie.Legacy.Extensions;
using Shared.Logging;

namespace Lie.Client.Domain
{
    using VeldaZo;

    using VeldaZo.Tools;

    public sealed class TextBookmarkLink : BookmarkLink<TextBookmarkPoco>
    {
        #region Fields

        /// <summary>
        /// Formatting captured once at construction and reused for every HTML insertion, so
        /// rewrites keep the bookmark's original look.
        /// </summary>
        private readonly FormatKeeper keeper;

        // Lock mechanism to prevent data corruption on document creation with aspose
        private static volatile ReaderWriterLockSlim _asposeLock = new ReaderWriterLockSlim();

        private static volatile bool _nextThreadWaiting;

        /// <summary>
        /// Latest HTML waiting to be written; the writer that takes it sets it back to null, so a
        /// later writer finding null writes nothing.
        /// </summary>
        private volatile string nextContent;

        #endregion

        #region Constructors and Destructors

        public TextBookmarkLink(Bookmark bookmark, TextBookmarkPoco poco, EpdDocument document)
            : base(bookmark, poco, document)
        {
            keeper = GetKeeper(bookmark);

            // Both editor flags read CurrentOverlayDialog, so any main window property change
            // re-raises them.
            MainWindow.Instance.PropertyChanged += MainWindowPropertyChanged;
        }

        private void MainWindowPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnPropertyChanged(() => ShowHtmlEditor);
            OnPropertyChanged(() => ShowHtmlEditorHideInfoMessage);
        }


        #endregion

        #region Public properties

        public string Text
        {
            get
            {
                return BookmarkData.Text;
            }
            set
            {
                string newContent;
                // Null resets the record and puts the help text into the bookmark instead; a
                // second null in a row does nothing.
                if (value == null)
                {
                    if (BookmarkData.Text == null)
                    {
                        return;
                    }
                    BookmarkData.Text = null;
                    newContent = BookmarkData.HelpText;
                }
                else
                {
                    var sanitized = HtmlHelper.SanitizeHtml(value);
                    // Compared after sanitizing, so input that cleans up to the stored value
                    // causes no rewrite.
                    if (sanitized == BookmarkData.Text)
                    {
                        return;
                    }
                    BookmarkData.Text = sanitized;
                    newContent = sanitized;
                }

                ReplaceBookmarkTextWithHtml(newContent);

                // The display name is read from the bookmark's plain text after a fixed wait,
                // because the rewrite itself runs in the background.
                Task.Factory.StartNew(
                    () =>
                    {
                        Thread.Sleep(500); // With htmlEditor inserting text is delayed (thanks javascript)
                        SetDisplayName(this.UnformattedText);
                    });
                
                OnPropertyChanged(() => Text);
            }
        }

        [DependsOn("IsBeingEdited")]
        [DependsOn("HideHtmlEditor")]
        public bool ShowHtmlEditorHideInfoMessage
        {
            get
            {
                // Non-short-circuit & evaluates every operand; true only while editing and either
                // the editor is hidden or an overlay dialog is open.
                return true
                       & IsBeingEdited
                       & (HideHtmlEditor || MainWindow.Instance.CurrentOverlayDialog != null);
            }
        }

        [DependsOn("IsBeingEdited")]
        [DependsOn("HideHtmlEditor")]
        public bool ShowHtmlEditor
        {
            get
            {
                return true
                       & IsBeingEdited
                       & !HideHtmlEditor
                       & MainWindow.Instance.CurrentOverlayDialog == null;
            }
        }

        public string UnformattedText
        {
            get
            {
                return this.Bookmark?.Text;
            }
        }

        #endregion

        #region Public methods

        public override void AdoptServerVersion()
        {
            if (ConflictedBookmarkData == null)
            {
                throw new InvalidOperationException(
                    "Kann keine Serverversion übernehmen, wenn diese nicht vorhanden ist!");
            }

            // Goes through the Text setter so the server text is sanitized and written into the
            // bookmark before the date is copied.
            Text = ConflictedBookmarkData.Text;
            BookmarkData.LastChangedDate = ConflictedBookmarkData.LastChangedDate;
        }

        public override bool CheckForConflicts(BookmarkPoco poco)
        {
            // A poco of another type becomes null through the as cast and is passed on that way.
            return CheckForConflicts(poco as TextBookmarkPoco);
        }

        public override bool CheckForConflicts(TextBookmarkPoco poco)
        {
            IsConflicted = ConflictVerificator.HasConflictsNonRecursive(BookmarkData, poco);

            if (IsConflicted)
            {
                // Kept so AdoptServerVersion can apply it later; cleared again once no conflict
                // remains.
                ConflictedBookmarkData = poco;
                return true;
            }
            ConflictedBookmarkData = null;
            return false;
        }

        public override void Sync()
        {
            // Null stored text leaves the bookmark alone; otherwise the content is replaced only
            // when it differs, using the same kept formatting.
            if (BookmarkData.Text != null && BookmarkData.Text != this.Bookmark.Text)
            {
                Clear();
                Legacy.IbuHelper.InsertHtmlContent(this.Bookmark.BookmarkStart, BookmarkData.Text, keeper);
                SetDisplayName(UnformattedText);
            }

            base.Sync();
        }

        #endregion

        #region Methods
        private static FormatKeeper GetKeeper(Bookmark bookmark)
        {
            // The first Run inside the bookmark supplies the formatting; a bookmark with no run
            // falls back to the node that contains its start.
            var run = bookmark.GetContent().FirstOrDefault(n => n.NodeType == NodeType.Run) as Run;
            if (run != null)
            {
                return new FormatKeeper(run);
            }

            return new FormatKeeper(bookmark.BookmarkStart.ParentNode);
        }

        private void Clear()
        {
            this.Bookmark.ClearContent();
        }

        private void ReplaceBookmarkContentWithHtml(string value)
        {
            try
            {
                // Blank text gives null here; it is kept empty so the bookmark is cleared.
                var processedHtml = Talsara.Tools.HtmlHelper.CleanOfScripts(value) ?? string.Empty;
                
                processedHtml = RemoveFileUriFormat(processedHtml);

                // Embedded images are registered as assets of the container before the HTML is
                // inserted.
                foreach (var asset in Talsara.Tools.HtmlHelper.GetImages(processedHtml))
                {
                    Document.DocumentContainer.AddAsset(asset.Key, asset.Value);
                }

                Clear();

                Legacy.IbuHelper.InsertHtmlContent(Bookmark.BookmarkStart, processedHtml, keeper);
            }
            catch (Exception e)
            {
                // Failures are logged with the bookmark name and not rethrown, so the background
                // task still ends normally.
                ClientEventSource.Log.OnReplaceBookmarkTextWithHtmlFailed(Bookmark.Name, e);
            }
        }

        private static string RemoveFileUriFormat(string processedHtml)
        {
            // remove 'file:///' format string, causes image to not to get inserted correctly
            return System.Text.RegularExpressions.Regex.Replace(processedHtml, @"file:///", String.Empty);
        }

        private async void ReplaceBookmarkTextWithHtml(string value)
        {
            if (Bookmark == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }

            await Task.Factory.StartNew(() =>
            {
                // The newest value is stored before locking; whichever writer enters next reads
                // it, so rapid edits can collapse into fewer rewrites.
                this.nextContent = value;
                if (_asposeLock.IsWriteLockHeld)
                {
                    if (_nextThreadWaiting)
                    {
                        return;
                    }
                    _nextThreadWaiting = true;
                }

                // One static lock serializes Aspose document work across all instances.
                _asposeLock.EnterWriteLock();

                value = this.nextContent;
                this.nextContent = null;
                _nextThreadWaiting = false;

                // Null means an earlier waiter has already written the latest text.
                if (value != null)
                {
                    ReplaceBookmarkContentWithHtml(value);
                }
                
                _asposeLock.ExitWriteLock();
            });

            // Runs only after the background write has finished, so listeners see the updated
            // bookmark text.
            OnPropertyChanged(() => UnformattedText);
            OnDocumentUpdateRequired();
        }

        #endregion

        protected override void Dispose(bool disposeManaged)
        {
            if (!Disposed)
            {
                // Unsubscribing keeps the main window's event from holding this instance alive and
                // calling it after dispose.
                MainWindow.Instance.PropertyChanged -= MainWindowPropertyChanged;
                base.Dispose(disposeManaged);
            }
        }
    }
}
