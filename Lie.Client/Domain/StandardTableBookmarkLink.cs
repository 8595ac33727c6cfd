/*
 * Connects a standard table held in a Word bookmark (Aspose.Words) to the editing UI. It exposes
 * lazily built commands for adding, deleting and moving rows and for toggling the border, the
 * visibility and the pre/post text editors. Edits reach it through the StandardTableWrapper's
 * DocumentUpdateRequired event; RegenerateStandardTable then rewrites the bookmark content on a
 * background task via TableHelper.Sync, and the link raises its own document update. The shared
 * Enabled flag is cleared while a row add/delete or a regeneration runs, which disables the
 * commands. Conflict checks compare the local data with a server copy, which AdoptServerVersion
 * can take over.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aspose.Words;
using Talsara.Attributes;
using Talsara.UI.Commands;
using VeldaZo;
using VeldaZo.Tools;
using Lie.Client.Domain.Base;
using Lie.Legacy;
using Shared.Logging;

namespace Lie.Client.Domain
{
    public sealed class StandardTableBookmarkLink : BookmarkLink<StandardTablePoco>
    {
        private ICommand addRowCommand;
        private ICommand deleteRowCommand;
        /// <summary>
        /// Created on the first read of BookmarkDataWrapper. AdoptServerVersion resets it to null
        /// so that the next read wraps the updated data.
        /// </summary>
        private StandardTableWrapper tableWrapper;
        private ICommand togglePostTextBeingEditedCommand;
        private ICommand togglePreTextBeingEditedCommand;
        private ICommand toggleShowBorderCommand;
        private ICommand toggleVisibilityCommand;
        private ICommand moveRowUpCommand;
        private ICommand moveRowDownCommand;

        public StandardTableBookmarkLink(Bookmark bookmark, StandardTablePoco poco, EpdDocument document)
            : base(bookmark, poco, document)
        {
            if (bookmark == null)
            {
                throw new ArgumentNullException("bookmark");
            }
            // Dispose removes this handler; until then the window's event keeps this instance
            // reachable.
            MainWindow.Instance.PropertyChanged += MainWindowPropertyChanged;
        }

        public override bool IsBeingEdited
        {
            // Editing counts as active if the base flag or either text editor is on.
            get { return base.IsBeingEdited || IsPreTextBeingEdited || IsPostTextBeingEdited; }
            set
            {
                // Setting the flag always closes both text editors first. Assigning true therefore
                // enters plain table editing, and assigning false ends every kind of editing.
                IsPreTextBeingEdited = false;
                IsPostTextBeingEdited = false;
                base.IsBeingEdited = value;
            }
        }

        /// <summary>
        /// The overlay-dialog part of these four flags is read from the main window, so its changes
        /// arrive through MainWindowPropertyChanged rather than through DependsOn.
        /// </summary>
        [DependsOn("IsBeingEdited")]
        [DependsOn("HideHtmlEditor")]
        [DependsOn("IsPreTextBeingEdited")]
        public bool ShowHtmlEditorHideInfoMessagePreText
        {
            // The info message replaces the pre text editor while that text is being edited but
            // the editor is hidden, either by HideHtmlEditor or because an overlay dialog is open.
            get { return true && IsBeingEdited && (HideHtmlEditor || MainWindow.Instance.CurrentOverlayDialog != null) && IsPreTextBeingEdited; }
        }

        [DependsOn("IsBeingEdited")]
        [DependsOn("HideHtmlEditor")]
        [DependsOn("IsPreTextBeingEdited")]
        public bool ShowHtmlEditorPreText
        {
            // The editor shows exactly when the info message above does not: same editing
            // condition, with HideHtmlEditor off and no overlay dialog.
            get { return true && IsBeingEdited && !HideHtmlEditor && IsPreTextBeingEdited && MainWindow.Instance.CurrentOverlayDialog == null; }
        }

        /// <summary>
        /// Same rules as the pre text pair, keyed on IsPostTextBeingEdited.
        /// </summary>
        [DependsOn("IsBeingEdited")]
        [DependsOn("HideHtmlEditor")]
        [DependsOn("IsPostTextBeingEdited")]
        public bool ShowHtmlEditorHideInfoMessagePostText
        {
            get { return true && IsBeingEdited && (HideHtmlEditor || MainWindow.Instance.CurrentOverlayDialog != null) && IsPostTextBeingEdited; }
        }

        [DependsOn("IsBeingEdited")]
        [DependsOn("HideHtmlEditor")]
        [DependsOn("IsPostTextBeingEdited")]
        public bool ShowHtmlEditorPostText
        {
            get { return true && IsBeingEdited && !HideHtmlEditor && IsPostTextBeingEdited && MainWindow.Instance.CurrentOverlayDialog == null; }
        }

        public ICommand AddRowCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                // The command is created once and cached, and after disposal the getter returns
                // null instead. Its action clears Enabled while the row is added, logs any failure
                // instead of throwing, and restores Enabled in finally.
                return addRowCommand ?? (addRowCommand = new RelayCommand(delegate
                {
                    Enabled = false;
                    try
                    {
                        AddNewRow();
                    }
                    catch (Exception excpetion)
                    {
                        ClientEventSource.Log.OnAddRowFailed(excpetion);
                    }
                    finally
                    {
                        Enabled = true;
                    }
                }, () => Enabled));
            }
        }       

        public StandardTableWrapper BookmarkDataWrapper
        {
            get
            {
                // With no data there is no wrapper; the first read after data is present builds
                // one.
                if (BookmarkData == null)
                {
                    return null;
                }
                if (tableWrapper == null)
                {
                    tableWrapper = new StandardTableWrapper(BookmarkData);
                    // PropertyChanged is held strongly and removed in Dispose.
                    // DocumentUpdateRequired is attached through WeakEventManager by event name,
                    // so the wrapper does not keep this link alive, and the string must match the
                    // wrapper's event name.
                    tableWrapper.PropertyChanged += TableWrapperOnPropertyChanged;
                    System.Windows.WeakEventManager<StandardTableWrapper, EventArgs>.AddHandler(tableWrapper, "DocumentUpdateRequired", FireDocumentUpdateRequired);
                }
                return tableWrapper;
            }
        }

        public ICommand DeleteRowCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                // The command can run only for a non-null row whose CanBeRemoved is true (free
                // rows) and only while Enabled.
                return deleteRowCommand ?? (deleteRowCommand = new RelayCommand<StandardRowWrapper>(delegate (StandardRowWrapper row)
                {
                    Enabled = false;
                    try
                    {
                        BookmarkDataWrapper.Remove(row);
                    }
                    catch (Exception excpetion)
                    {
                        ClientEventSource.Log.OnDeleteRowFailed(excpetion);
                    }
                    finally
                    {
                        Enabled = true;
                    }
                }, delegate (StandardRowWrapper row)
                {
                    return row != null && row.CanBeRemoved && Enabled;
                }));
            }
        }

        public ICommand MoveRowUpCommand
        {
            get
            {
                if (Disposed) return null;
                // Moves run directly on the wrapper, without clearing Enabled and without the
                // logging that add and delete use.
                return moveRowUpCommand ?? (moveRowUpCommand = new RelayCommand<StandardRowWrapper>(delegate(StandardRowWrapper row)
                {
                    BookmarkDataWrapper.MoveRowUp(row);
                }, delegate(StandardRowWrapper row)
                {
                    return row != null && Enabled;
                }));
            }
        }

        public ICommand MoveRowDownCommand
        {
            get
            {
                if (Disposed) return null;
                return moveRowDownCommand ?? (moveRowDownCommand = new RelayCommand<StandardRowWrapper>(delegate(StandardRowWrapper row)
                {
                    BookmarkDataWrapper.MoveRowDown(row);
                }, delegate(StandardRowWrapper row)
                {
                    return row != null && Enabled;
                }));
            }
        }

        public bool IsPostTextBeingEdited
        {
            get { return Get(() => IsPostTextBeingEdited); }
            set { SetAndRaisePropertyChanged(value, () => IsPostTextBeingEdited); }
        }
        public bool IsPreTextBeingEdited
        {
            get { return Get(() => IsPreTextBeingEdited); }
            set { SetAndRaisePropertyChanged(value, () => IsPreTextBeingEdited); }
        }

        public ICommand TogglePostTextBeingEditedCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                return togglePostTextBeingEditedCommand ?? (togglePostTextBeingEditedCommand= new RelayCommand(delegate
                {
                    // The pre and post editors exclude each other: toggling one first switches the
                    // other off. For example, with the pre text open, toggling post leaves pre
                    // false and post true.
                    IsPreTextBeingEdited = false;
                    IsPostTextBeingEdited = !IsPostTextBeingEdited;
                }, () => Enabled));
            }
        }

        public ICommand TogglePreTextBeingEditedCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                return togglePreTextBeingEditedCommand ?? (togglePreTextBeingEditedCommand = new RelayCommand(delegate
                {
                    IsPostTextBeingEdited = false;
                    IsPreTextBeingEdited = !IsPreTextBeingEdited;
                }, () => Enabled));
            }
        }

        public ICommand ToggleShowBorderCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                return toggleShowBorderCommand ?? (toggleShowBorderCommand = new RelayCommand(delegate
                {
                    BookmarkDataWrapper.ShowBorder = !BookmarkDataWrapper.ShowBorder;
                }, () => Enabled));
            }
        }

        public ICommand ToggleVisibilityCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                return toggleVisibilityCommand ?? (toggleVisibilityCommand = new RelayCommand(delegate
                {
                    BookmarkDataWrapper.IsVisible = !BookmarkDataWrapper.IsVisible;
                }, () => Enabled));
            }
        }

        public StandardTableBookmarkLink ConflictedAsViewModel
        {
            get
            {
                if (ConflictedBookmarkData == null)
                {
                    return null;
                }
                // Every read builds a fresh link over the same bookmark and document but with the
                // server's data, and the result is not cached. Each such instance subscribes to
                // the main window in its constructor.
                return new StandardTableBookmarkLink(Bookmark, ConflictedBookmarkData, Document);
            }
        }

        public override bool CheckForConflicts(StandardTablePoco poco)
        {
            // Records the outcome in IsConflicted and keeps the server data only while it differs,
            // so AdoptServerVersion has something to copy. A check without conflict clears any
            // earlier conflict.
            IsConflicted = ConflictVerificator.HasConflictsNonRecursive(BookmarkData, poco);
            if (IsConflicted)
            {
                ConflictedBookmarkData = poco;
                return true;
            }

            ConflictedBookmarkData = null;
            return false;
        }

        public override bool CheckForConflicts(BookmarkPoco poco)
        {
            // A poco of another type becomes null through the as cast and is passed on as null.
            return CheckForConflicts(poco as StandardTablePoco);
        }

        public override double? GetEditorOffset()
        {
            // Returns a fixed offset for the open text editor: 70 for pre text, 260 for post text,
            // and null when neither is open. Pre text wins if both flags are set.
            if (IsPreTextBeingEdited)
            {
                return 70;
            }
            if (IsPostTextBeingEdited)
            {
                return 260;
            }
            return null;
        }     

        public override async void Sync()
        {
            // The method is async void, so callers cannot await it. base.Sync runs only after the
            // table has been regenerated, or after a regeneration failure has been logged.
            await RegenerateStandardTable();
            base.Sync();
        }

        public void AddNewRow()
        {            
            BookmarkDataWrapper.AddNewRow();
        }

        public override void AdoptServerVersion()
        {
            // This needs a prior CheckForConflicts call that found a conflict and kept the server
            // data.
            if (ConflictedBookmarkData == null) throw new InvalidOperationException("Kann keine Serverversion übernehmen, wenn diese nicht vorhanden ist!");
            BookmarkData.AdoptValues(ConflictedBookmarkData);       
            // Dropping the wrapper and raising BookmarkDataWrapper makes bindings read the
            // property again, which builds a new wrapper over the copied values. The null
            // arguments are not used by the handler.
            tableWrapper = null;
            OnPropertyChanged(() => BookmarkDataWrapper);
            FireDocumentUpdateRequired(null, null);
        }

        protected override void Dispose(bool disposeManaged)
        {
            // Returning early keeps a second call from unsubscribing again or reaching the base
            // Dispose twice.
            if (Disposed)
            {
                return;
            }
            addRowCommand = null;
            deleteRowCommand = null;
            toggleShowBorderCommand = null;
            toggleVisibilityCommand = null;
            togglePreTextBeingEditedCommand = null;
            togglePostTextBeingEditedCommand = null;
            if (tableWrapper != null)
            {
                tableWrapper.PropertyChanged -= TableWrapperOnPropertyChanged;                
            }
            MainWindow.Instance.PropertyChanged -= MainWindowPropertyChanged;
            base.Dispose(disposeManaged);
        }

        private async void FireDocumentUpdateRequired(object sender, EventArgs e)
        {
            // The table is regenerated before the notification is raised, so listeners see the
            // rewritten table. Regeneration errors are logged, not rethrown, so the notification
            // is raised either way.
            await RegenerateStandardTable();
            OnDocumentUpdateRequired();
        }

        private async Task RegenerateStandardTable()
        {
            // Clearing Enabled disables the commands while TableHelper.Sync runs on a background
            // task. The await resumes on the captured context, so Enabled is restored there in
            // finally.
            Enabled = false;
            try
            {
                await Task.Factory.StartNew(() => TableHelper.Sync(Bookmark, BookmarkData, Document.TemplateContainer, Document.DocumentContainer));
            }
            catch (Exception exception)
            {
                ClientEventSource.Log.OnRegenerateStandardTableFailed(exception);
            }
            finally
            {
                Enabled = true;
            }
        }

        private void MainWindowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Any main-window property change raises all four editor flags again, because whether
            // an overlay dialog is open can change without any local property changing.
            OnPropertyChanged(() => ShowHtmlEditorPreText);
            OnPropertyChanged(() => ShowHtmlEditorHideInfoMessagePreText);
            OnPropertyChanged(() => ShowHtmlEditorPostText);
            OnPropertyChanged(() => ShowHtmlEditorHideInfoMessagePostText);
        }

        private void TableWrapperOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a title change is forwarded, and it becomes the link's display name. The cached
            // wrapper field is read rather than the sender.
            if (e.PropertyName == "Title")
            {
                SetDisplayName(tableWrapper.Title);                
            }
        }
    }
}
