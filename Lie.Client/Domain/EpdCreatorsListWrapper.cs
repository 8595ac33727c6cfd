using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Talsara.Extensions;
using Talsara.Serialization;
using Talsara.UI.Commands;
using Lie.Client.Dialogs;
using Lie.Client.Domain.Base;
using Lie.Client.ViewModels;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Tools;
using MahApps.Metro.Controls.Dialogs;
using Shared.Logging;

namespace Lie.Client.Domain
{
    /// <summary>
    /// A client-side wrapper for the list of document authors, including functions for handling insert, removing, 
    /// selection etc. of author items.
    /// </summary>
    public class EpdCreatorsListWrapper : ContactEditorViewModel<LegalPersonWrapper, LegalPersonPoco>, IMayHaveConflicts
    {
        #region private Fields

        /// <summary>
        /// Shared by every instance, so lazy creation of any list's Authors is serialized across
        /// all wrappers, not just this one.
        /// </summary>
        private static readonly object _lockObject = new object();

        #endregion

        #region private Fields

        private ObservableCollection<LegalPersonWrapper> authors;

        private RelayCommand removeSelectedAuthorCommand;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="creators">The raw poco data list undeerlying the data wrapper instance.</param>
        /// <param name="document"></param>
        /// <param name="assetFolder">The path to the folder where any assets of the authors like logos are stored.</param>
        public EpdCreatorsListWrapper(IList<LegalPersonPoco> creators, EpdDocument document,
            string assetFolder = null)
        {
            Data = creators;
            Document = document;
            AssetFolder = assetFolder;

            // Runs before the commands exist; touching Authors here builds the wrapper list from
            // Data, so Data must be set first.
            SelectFirstAuthor();
            AddSelectedAuthorCommand = new RelayCommand(() =>
            {
                var authorToAdd = SelectedNewAuthor;
                if (authorToAdd == null) return;
                // Ids already in the list are ignored, so the same library author cannot be added
                // twice.
                if (Authors.Any(a => a.Id == authorToAdd.Id)) return;

                // Disabling during the add makes the command's CanExecute false, so a second click
                // cannot add while this one is running.
                Enabled = false;
                try
                {
                    // A deep copy is stored so later edits in the document do not change the
                    // library entry the user picked from.
                    var authorCopy = FlexibleSerializer.DeepCopy(authorToAdd);
                    var wrappedAuthor = new LegalPersonWrapper(authorCopy);
                    // Data and the wrapper list must grow together; removal and conflict handling
                    // look items up in both.
                    Data.Add(authorCopy);
                    WeakEventManager<LegalPersonWrapper, EventArgs>.AddHandler(wrappedAuthor, "DocumentUpdateRequired",
                        Document.OnDocumentUpdateRequired);
                    authors.Add(wrappedAuthor);
                    // sort by name
                    Sort(authors, (a, b) => String.CompareOrdinal(a.Name, b.Name));
                    SelectedNewAuthor = null;
                    SelectedAuthor = wrappedAuthor;
                    // Document is null for the read-only view built from conflicted data, which
                    // has nothing to re-render.
                    Document?.RefreshRenderedDocumentAsync();
                }
                catch (Exception e)
                {
                    ClientEventSource.Log.OnAddNewDocumentAuthorFailed(e);
                }
                finally
                {
                    Enabled = true;
                }
            }, () => Enabled && Document != null && SelectedNewAuthor != null &&
                      MainViewModel.Instance.IsLoggedIn);
            
            AddNewAuthorCommand = new RelayCommand(async () =>
            {
                // The new contact only gets a fresh id and the document language here; nothing is
                // added to this list by this command.
                var dialog = new ContactEditorDialog(data: null, epdId: Document.Data.Epd2LanguageId, authorId: Guid.NewGuid(), lcaOwnerId: null);
                await MainWindow.Instance.ShowMetroDialogAsync(dialog);
            }, () => Document != null && Enabled && MainViewModel.Instance.IsLoggedIn);

            EditSelectedAuthorCommand = new RelayCommand(async () =>
            {
                var selectedAuthor = SelectedAuthor;
                if (selectedAuthor == null) return;
                // The dialog edits a deep copy, so cancelling leaves the selected author
                // untouched.
                var author = FlexibleSerializer.DeepCopy(selectedAuthor.Data);
                var dialog = new ContactEditorDialog(author, Document.Data.Epd2LanguageId, author.Id, null);
                await MainWindow.Instance.ShowMetroDialogAsync(dialog);
            }, () => Enabled && Document != null && SelectedAuthor != null && MainViewModel.Instance.IsLoggedIn);
        }
        #endregion

        #region public Properties

        /// <summary>
        /// The command to insert a new author at the end of the ordered list.
        /// </summary>
        public RelayCommand AddNewAuthorCommand { get; }

        /// <summary>
        /// The command to insert the author chosen from the library at the end of the ordered list.
        /// </summary>
        public RelayCommand AddSelectedAuthorCommand { get; }

        /// <summary>
        /// The folder to where the logo of any author might be stored.
        /// </summary>
        public string AssetFolder { get; set; }

        /// <summary>
        /// The list of authors of the document.
        /// </summary>
        public IList<LegalPersonWrapper> Authors
        {
            get
            {
                // Null after disposal, so callers reading Authors must handle null.
                if (Disposed) return null;
                if (authors == null)
                {
                    lock (_lockObject)
                    {
                        // Checked again inside the lock because another thread may have built the
                        // list while this one waited.
                        if (authors == null)
                        {
                            authors = Data.Select(o => new LegalPersonWrapper(o)).ToObservableCollection();

                            foreach (var item in authors)
                            {
                                // Weak handlers let the document hear author changes without the
                                // authors keeping the document alive.
                                if (Document != null)
                                    WeakEventManager<LegalPersonWrapper, EventArgs>.AddHandler(item, "DocumentUpdateRequired",
                                        Document.OnDocumentUpdateRequired);
                            }
                        }
                    }
                }
                return authors;
            }
        }

        /// <summary>
        /// Gets or sets the portable server version of the data in conflict.
        /// </summary>
        public IList<LegalPersonPoco> ConflictedData
        {
            get { return Get(() => ConflictedData); }
            set { SetAndRaisePropertyChanged(value, () => ConflictedData); }
        }

        /// <summary>
        /// Gets a new instance of the viewmodel with the conflicted data.
        /// </summary>
        public EpdCreatorsListWrapper ConflictedDataAsViewModel => new EpdCreatorsListWrapper(ConflictedData, null, AssetFolder);

        /// <summary>
        /// The Data underlying the data wrapper instance.
        /// </summary>
        public IList<LegalPersonPoco> Data { get; private set; }

        /// <summary>
        /// The document that is edited via this Creators-List.
        /// </summary>
        public EpdDocument Document { get; }

        /// <summary>
        /// The command to edit the selected author.
        /// </summary>
        public RelayCommand EditSelectedAuthorCommand { get; }

        bool IMayHaveConflicts.IsConflicted { get; set; }

        /// <summary>
        /// The logo-path of the selected author.
        /// </summary>
        [Talsara.Attributes.DependsOn(nameof(SelectedAuthor))]
        public string LogoPath
        {
            get
            {
                // No asset folder or no logo means no path; the view gets null rather than a bare
                // file name.
                if (string.IsNullOrWhiteSpace(AssetFolder)) return null;
                if (SelectedAuthor?.Logo == null) return null;
                return Path.Combine(AssetFolder, SelectedAuthor.Logo);
            }
        }

        /// <summary>
        /// The command to remove the selected author.
        /// </summary>
        public ICommand RemoveSelectedAuthorCommand
        {
            get
            {
                if (Disposed) return null;
                return removeSelectedAuthorCommand ??
                       (removeSelectedAuthorCommand =
                           new RelayCommand(() =>
                           {
                               Enabled = false;
                               try
                               {
                                   // The index is taken before removal so the selection can move
                                   // to the author that takes its place.
                                   var selectedIdx = Authors.FindIndex(o => o == SelectedAuthor);
                                   RemoveAuthor(SelectedAuthor);
                                   // Clamped to the last item: removing the last of 3 authors
                                   // (index 2) selects index 1; removing the only one gives -1 and
                                   // leaves nothing selected.
                                   var newSelectedIdx = Math.Min(selectedIdx, Authors.Count() - 1);
                                   if (newSelectedIdx >= 0)
                                       SelectedAuthor = Authors.ElementAt(newSelectedIdx);
                               }
                               catch (Exception e)
                               {
                                   ClientEventSource.Log.OnRemoveSelectedAuthorFailed(e);
                               }
                               finally
                               {
                                   Enabled = true;
                               }
                           },
                               () =>
                                   SelectedAuthor != null && Enabled && MainViewModel.Instance.IsLoggedIn));
            }
        }

        /// <summary>
        /// The currently selected author.
        /// </summary>
        public LegalPersonWrapper SelectedAuthor
        {
            get { return Get(() => SelectedAuthor); }
            set { SetAndRaisePropertyChanged(value, () => SelectedAuthor); }
        }

        /// <summary>
        /// The author chosen from the library, that will be added to the document via command.
        /// </summary>
        public LegalPersonPoco SelectedNewAuthor
        {
            get { return Get(() => SelectedNewAuthor); }
            set { SetAndRaisePropertyChanged(value, () => SelectedNewAuthor); }
        }
        #endregion

        #region public Methods

        /// <summary>
        /// Adopts the server version of an EPD document being in conflict with the client version of the document.
        /// </summary>
        void IMayHaveConflicts.AdoptServerVersion()
        {
            // Clearing and nulling makes the next read of Authors rebuild wrappers from the new
            // Data.
            Authors.Clear();
            // Handlers registered on the old wrappers are not removed here.
            authors = null;
            Data = ConflictedData;
            // Reading Authors after Data is replaced builds the list from the server version.
            SelectedAuthor = Authors.FirstOrDefault();
            OnPropertyChanged(() => Authors);

            // The cast holds only if ConflictedData is a List; any other IList throws here.
            Document.Data.Authors = (List<LegalPersonPoco>)Data;

            foreach (var author in Document.Data.Authors)
            {
                var logo = author.Logo;
                if (string.IsNullOrWhiteSpace(logo) || string.IsNullOrWhiteSpace(AssetFolder)) continue;
                // Logos of the server version are expected to already sit in AssetFolder, and are
                // registered as document assets by file name.
                var logoSrc = Path.Combine(AssetFolder, logo);
                Document.DocumentContainer.AddAsset(logo, logoSrc);
            }
            Document.RefreshRenderedDocumentAsync();
        }

        /// <summary>
        /// Discards all local changes by reverting to the version of the server in case of a conflict, but without adopting it, e.g. no replacement of the data.
        /// </summary>
        void IMayHaveConflicts.DiscardChanges()
        {
            foreach (var conflictedAuthor in ConflictedData)
            {
                // SingleOrDefault throws if two local authors share an id.
                var author = Data.SingleOrDefault(it => it.Id == conflictedAuthor.Id);
                // Only the change dates are taken from the server, so the local edits stay but are
                // seen as based on the server copy.
                if (author != null) author.LastChangedDate = conflictedAuthor.LastChangedDate;
            }
            // Clearing ConflictedData marks the conflict as handled for this list.
            ConflictedData = null;
        }

        /// <summary>
        /// Adds a new author to the list.
        /// </summary>
        public LegalPersonWrapper AddNewDocumentAuthor()
        {
            if (Disposed)
                throw new ObjectDisposedException("Das EPD Dokument wurde bereits disposed!");
            var result = new LegalPersonWrapper(new LegalPersonPoco
            {
                Id = Guid.NewGuid(),
                Country = CountryEnumeration.Germany.ToString()
            });
            Data.Add(result.Data);
            // Uses the field, so Authors must have been read at least once before or this throws
            // on a null list.
            authors.Add(result);
            if (Document != null)
            {
                WeakEventManager<LegalPersonWrapper, EventArgs>.AddHandler(result, "DocumentUpdateRequired",
                    Document.OnDocumentUpdateRequired);
                Document.RefreshRenderedDocumentAsync();
            }
            return result;
        }


        /// <summary>
        /// Determines if any differences of conflict exist between the locally stored version of the EPD-Creators-List and a server version.
        /// </summary>
        /// <param name="conflictPoco">The portable server version of the data in conflict.</param>
        public bool CheckForConflicts(IList<LegalPersonPoco> conflictPoco)
        {
            ((IMayHaveConflicts) this).IsConflicted = ConflictVerificator.HasConflictsNonRecursive(Data, conflictPoco);
            // ConflictedData is kept only while a conflict exists, so its being non-null means a
            // conflict is pending.
            if (((IMayHaveConflicts) this).IsConflicted)
            {
                ConflictedData = conflictPoco;
                return true;
            }
            ConflictedData = null;
            return false;
        }

        /// <summary>
        /// Removes the given author from the list.
        /// </summary>
        /// <param name="author"></param>
        public void RemoveAuthor(LegalPersonWrapper author)
        {
            if (Disposed)
                throw new ObjectDisposedException("Das EPD Dokument wurde bereits disposed!");
            if (author == null)
                return;
            // Both collections are checked separately, so an author found in only one of them is
            // still removed from it.
            if (authors.Contains(author))
                authors.Remove(author);
            if (Data.Contains(author.Data))
                Data.Remove(author.Data);
            if (Document != null)
            {
                WeakEventManager<LegalPersonWrapper, EventArgs>.RemoveHandler(author, "DocumentUpdateRequired",
                    Document.OnDocumentUpdateRequired);
                Document.RefreshRenderedDocumentAsync();
            }
        }

        /// <summary>
        /// Selects the first author.
        /// </summary>
        public void SelectFirstAuthor()
        {
            // Keeps an existing selection; only fills it when nothing is selected yet.
            if (SelectedAuthor == null && Authors != null)
                SelectedAuthor = Authors.FirstOrDefault();
        }

        /// <summary>
        /// Sorts an ObservableCollection in place by moving its items.
        /// </summary>
        /// <typeparam name="T">Type of elements in collection to sort</typeparam>
        /// <param name="collection">Collection to sort</param>
        /// <param name="comparison">the delegate to carry out the comparation</param>
        public static void Sort<T>(ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                // Moving instead of clearing and re-adding keeps bound views and the selection on
                // the same item objects; duplicates resolve to their first index.
                collection.Move(collection.IndexOf(sortableList[i]), i);
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases all resources from the managed as well as the unmanaged parts of the instance.
        /// </summary>
        /// <remarks>When overriding don't forget to also call the base-class' Dispose method. Otherwise the instance may not be properly released and memory might leak!</remarks>
        /// <param name="disposeManaged">True, if also disposal of managed resources should be done. False to just dispose of the unmanaged resources.</param>
        protected override void Dispose(bool disposeManaged)
        {
            if (Disposed)
                return;
            // Commands are created in the constructor, so they always exist here; the remove
            // command is lazy and may be null.
            EditSelectedAuthorCommand.Dispose();
            AddNewAuthorCommand.Dispose();
            AddSelectedAuthorCommand.Dispose();
            removeSelectedAuthorCommand?.Dispose();
            if (authors != null)
            {
                foreach (var item in authors)
                {
                    if (Document != null)
                        WeakEventManager<LegalPersonWrapper, EventArgs>.RemoveHandler(item, "DocumentUpdateRequired",
                            Document.OnDocumentUpdateRequired);
                }
                authors = null;
            }
            // Base disposal runs last, after the handlers are detached while Document is still
            // reachable.
            base.Dispose(disposeManaged);
        }
        #endregion
    }
}
