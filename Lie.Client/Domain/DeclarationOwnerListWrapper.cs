/*
 * Presents the declaration owners of an EPD document as an editable list of
 * DeclarationOwnerWrapper items, kept in step with the underlying DeclarationOwnerPoco list in
 * Data. The Owners collection is built lazily from Data. Each wrapper placed in it is subscribed
 * through weak events to the first-owner handler and, when a document is present, to the
 * document's update handler; RemoveOwner and Dispose take those subscriptions off again. The add
 * and remove commands keep Data, the wrapper collection and the selection aligned and then
 * re-render the document, while two further commands open the contact editor dialog to create or
 * edit an owner. For conflicts, the server's list is stored in ConflictedData and is then either
 * adopted wholesale or used only to refresh the change dates of the local entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Talsara.Attributes;
using Talsara.EventArgs;
using Talsara.Extensions;
using Talsara.Localization;
using Talsara.Serialization;
using Talsara.UI.Commands;
using VeldaZo;
using VeldaZo.Tools;
using Lie.Client.Dialogs;
using Lie.Client.Domain.Base;
using Lie.Client.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using Shared.Logging;

namespace Lie.Client.Domain
{
    /// <summary>
    /// Wraps a collection of DeclarationOwnerPoco to provide a list in the UI wich can be added and removed to.
    /// </summary>
    public class DeclarationOwnerListWrapper : ContactEditorViewModel<DeclarationOwnerWrapper, DeclarationOwnerPoco>, IMayHaveConflicts
    {
        /// <summary>
        /// Backing field for Owners; it stays null until Owners is first read, and
        /// AdoptServerVersion and Dispose set it back to null.
        /// </summary>
        private ObservableCollection<DeclarationOwnerWrapper> owners;

        /// <summary>
        /// Created on the first read of RemoveSelectedOwnerCommand and reused after that.
        /// </summary>
        private RelayCommand removeSelectedOwnerCommand;

        /// <summary>
        /// Creates a new instance of the ViewModel.
        /// </summary>
        /// <param name="declarationOwners">The collection of declarationOwners to wrap.</param>
        /// <param name="document">The EPD document the owners belong to.</param>
        /// <param name="assetFolder">The local folder within the EPD in which the assets are in.</param>
        public DeclarationOwnerListWrapper(IList<DeclarationOwnerPoco> declarationOwners,EpdDocument document,string assetFolder = null)
        {
            // Data and Document must be assigned before SelectFirstOwner, because that call reads
            // Owners, which builds the wrappers from Data and wires them to Document.
            Data = declarationOwners;
            Document = document;
            AssetFolder = assetFolder;
           
            SelectFirstOwner();
            
           

            AddSelectedAuthorCommand = new RelayCommand(() =>
            {
                LegalPersonPoco ownerToAdd = SelectedNewOwner;
                if (ownerToAdd == null)
                {
                    return;
                }

                // Duplicates are detected by Id, so a legal person already in the list is ignored.
                // Reading Owners here also guarantees the lazy owners field exists before the add
                // below.
                if (Owners.Any(a => a.Id == ownerToAdd.Id))
                {
                    return;
                }

                // Enabled feeds every command's CanExecute, so the commands are blocked while the
                // add runs; the finally block restores it even if the add fails.
                Enabled = false;
                try
                {
                    LegalPersonPoco selectedNewOwner = SelectedNewOwner;

                    // The picked legal person is copied field by field into a new
                    // DeclarationOwnerPoco, so the owner list holds its own object rather than the
                    // lookup entry.
                    DeclarationOwnerPoco declarationOwner = new DeclarationOwnerPoco
                    {
                        Name = selectedNewOwner.Name,
                        Country = selectedNewOwner.Country,
                        Id = selectedNewOwner.Id,
                        LastChangedDate = selectedNewOwner.LastChangedDate,
                        Email = selectedNewOwner.Email,
                        HouseNumber = selectedNewOwner.HouseNumber,
                        Website = selectedNewOwner.Website,
                        Phone = selectedNewOwner.Phone,
                        Street = selectedNewOwner.Street,
                        PostalCode = selectedNewOwner.PostalCode,
                        Fax = selectedNewOwner.Fax,
                        Logo = selectedNewOwner.Logo,
                        City = selectedNewOwner.City,
                        LogoId = selectedNewOwner.LogoId,
                        ContactInfoId = selectedNewOwner.ContactInfoId,
                        ContactInfoVersion = selectedNewOwner.ContactInfoVersion
                    };

                    DeclarationOwnerWrapper addedDeclarationOwner = new DeclarationOwnerWrapper(declarationOwner);
                    // The new owner goes into Data (the document model) and into the wrapper
                    // collection, and both event handlers are attached, mirroring what the Owners
                    // getter does for existing entries. Document needs no null check here because
                    // CanExecute requires it.
                    Data.Add(declarationOwner);
                    WeakEventManager<DeclarationOwnerWrapper, ObjectEventArgs<bool>>.AddHandler(addedDeclarationOwner,nameof(DeclarationOwnerWrapper.FirstDeclarationOwnerChanged),OnFirstDeclarationOwnerChanged);
                    WeakEventManager<DeclarationOwnerWrapper, EventArgs>.AddHandler(addedDeclarationOwner,nameof(DeclarationOwnerWrapper.DocumentUpdateRequired),Document.OnDocumentUpdateRequired);
                    owners.Add(addedDeclarationOwner);
                    // The list is ordered by ordinal, case-sensitive comparison of Name, so for
                    // example "Zeta" sorts before "alpha".
                    Sort(owners, (a, b) => string.CompareOrdinal(a.Name, b.Name));
                    // Clearing the picked person makes CanExecute false until another one is
                    // chosen, and the new owner becomes the selection.
                    SelectedNewOwner = null;
                    SelectedOwner = addedDeclarationOwner;
                    Document.RefreshRenderedDocumentAsync();
                }
                catch (Exception ex)
                {
                    // Failures are only logged; the list may already be partly updated when the
                    // exception is caught.
                    ClientEventSource.Log.OnAddNewDocumentOwnerFailed(ex);
                }
                finally
                {
                    Enabled = true;
                }
            } ,() => Enabled && Document != null && SelectedNewOwner != null && MainViewModel.Instance.IsLoggedIn);

            AddNewOwnerCommand  = new RelayCommand(async () =>
            {
                // The dialog is opened with no data and a freshly generated Guid as the owner id.
                // This command does not add anything to the list itself.
                var dialog = new ContactEditorDialog(data: null, epdId: Document.Data.Epd2LanguageId, authorId: null, lcaOwnerId: Guid.NewGuid());
                await DialogManager.ShowMetroDialogAsync(MainWindow.Instance, dialog);
            }, ()=> Enabled && Document != null && MainViewModel.Instance.IsLoggedIn );


            EditSelectedAuthorCommand = new RelayCommand(async () =>
            {
                var selectedOwner = SelectedOwner;
                if (selectedOwner == null)
                {
                    return;
                }
                // The dialog receives a DeepCopy of the selected owner's data rather than the
                // wrapped object, and the copy's Id is passed as the owner id.
                var selectedContactInfo = selectedOwner.Data.DeepCopy();
                var dialog = new ContactEditorDialog(data: selectedContactInfo, epdId: Document.Data.Epd2LanguageId, authorId: null, lcaOwnerId: selectedContactInfo.Id);
                await DialogManager.ShowMetroDialogAsync(MainWindow.Instance, dialog);
            } , ()=> Enabled && Document != null && SelectedOwner != null && MainViewModel.Instance.IsLoggedIn );


        }

        /// <summary>
        /// Command to open the new-owner dialog
        /// </summary>
        public RelayCommand AddNewOwnerCommand { get; private set; }

        /// <summary>
        /// Command to add the selected author.
        /// </summary>
        public RelayCommand AddSelectedAuthorCommand { get; private set; }


        /// <summary>
        /// The path to the asset-folder in fullqualified form. In which the locally stored assets lie.
        /// </summary>
        public string AssetFolder { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        /// <summary>
        /// Gets or sets the collection of Conflict data.
        /// </summary>
        public IList<DeclarationOwnerPoco> ConflictedData
        {
            get { return Get(() => ConflictedData); }
            set { SetAndRaisePropertyChanged(value, () => ConflictedData); }
        }


        /// <summary>
        /// Builds a new wrapper on every read, with no document. Its owners therefore get no
        /// document update handlers, and the add and edit commands stay disabled because they
        /// require a Document.
        /// </summary>
        public DeclarationOwnerListWrapper ConflictedDataAsViewModel => new DeclarationOwnerListWrapper(ConflictedData, null, AssetFolder);

        /// <summary>
        /// Gets the data.
        /// </summary>
        public IList<DeclarationOwnerPoco> Data { get; private set; }

        /// <summary>
        /// May be null, as in ConflictedDataAsViewModel, so the handler wiring and removal code
        /// checks it before use.
        /// </summary>
        public EpdDocument Document { get; }


        public RelayCommand EditSelectedAuthorCommand { get; }

        /// <summary>
        /// Implemented explicitly, so the class reads and writes it through casts to
        /// IMayHaveConflicts, as in CheckForConflicts.
        /// </summary>
        bool IMayHaveConflicts.IsConflicted { get; set; }

        // ReSharper disable once UnusedMember.Global

        [DependsOn(nameof(SelectedOwner))]
        public string LogoPath
        {
            get
            {
                // A path is produced only when both the asset folder and the selected owner's logo
                // name are set. For example, folder "C:\Assets" and logo "a.png" give
                // "C:\Assets\a.png". A rooted logo name would replace the folder, per
                // Path.Combine.
                if (string.IsNullOrWhiteSpace(AssetFolder))
                {
                    return null;
                }

                if (SelectedOwner?.Logo == null)
                {
                    return null;
                }

                return Path.Combine(AssetFolder, SelectedOwner.Logo);
            }
        }

        // ReSharper disable once CollectionNeverUpdated.Local
        /// <summary>
        /// Gets the collection of owners.
        /// </summary>

        public IList<DeclarationOwnerWrapper> Owners
        {
            get
            {
                // After disposal this returns null rather than rebuilding, so callers that
                // dereference Owners must not run on a disposed instance.
                if (Disposed)
                {
                    return null;
                }
                if (owners == null)
                {
                    // Double-checked lazy creation: the second null test inside the lock stops two
                    // threads from both building the collection. The lock object is static, so all
                    // instances share it.
                    lock (_lockObject)
                    {
                        if (owners == null)
                        {
                            owners = Data.Select(o => new DeclarationOwnerWrapper(o)).ToObservableCollection();
                            // ReSharper disable once InvertIf
                            foreach (DeclarationOwnerWrapper item in owners)
                            {
                                WeakEventManager<DeclarationOwnerWrapper, ObjectEventArgs<bool>>.AddHandler(item, nameof(DeclarationOwnerWrapper.FirstDeclarationOwnerChanged), OnFirstDeclarationOwnerChanged);
                                // Document-update wiring is skipped for document-less instances
                                // such as ConflictedDataAsViewModel.
                                if (Document != null)
                                {
                                    WeakEventManager<DeclarationOwnerWrapper, EventArgs>.AddHandler(item,nameof(DeclarationOwnerWrapper.DocumentUpdateRequired),Document.OnDocumentUpdateRequired);
                                }
                            }
                        }
                    }
                }

                return owners;
            }
        }

        /// <summary>
        /// Gets the owner remove command.
        /// </summary>
        public ICommand RemoveSelectedOwnerCommand
        {
            get
            {
                if (Disposed)
                {
                    return null;
                }
                return removeSelectedOwnerCommand ?? (removeSelectedOwnerCommand = new RelayCommand(() =>
                                                                                                    {
                                                                                                        Enabled = false;
                                                                                                        try
                                                                                                        {
                                                                                                            // The position of the removed owner is recorded
                                                                                                            // first so that a neighbour can be selected
                                                                                                            // afterwards.
                                                                                                            int index = Owners.FindIndex(o => ReferenceEquals(o, SelectedOwner));

                                                                                                            RemoveOwner(SelectedOwner);
                                                                                                            // The selection moves to the item that took the
                                                                                                            // removed one's place, or to the new last item. With
                                                                                                            // three owners and index 2 removed, Min(2, 1)
                                                                                                            // selects index 1. Removing the only owner gives
                                                                                                            // Min(0, -1) = -1, so no new selection is set.
                                                                                                            int nextSelectedItemIndex = Math.Min(index, Owners.Count() - 1);
                                                                                                            if (nextSelectedItemIndex >= 0)
                                                                                                            {
                                                                                                                SelectedOwner = Owners.ElementAt(nextSelectedItemIndex);
                                                                                                            }
                                                                                                        }
                                                                                                        catch (Exception e)
                                                                                                        {

                                                                                                            ClientEventSource.Log.OnRemoveSelectedOwnerFailed(e);
                                                                                                        }
                                                                                                        finally
                                                                                                        {
                                                                                                            Enabled = true;
                                                                                                        }
                                                                                                    }, () => SelectedOwner != null && Enabled && MainViewModel.Instance.IsLoggedIn));
            }
        }

        /// <summary>
        /// Gets or sets the selected author.
        /// </summary>
        public LegalPersonPoco SelectedNewOwner
        {
            get { return Get(() => SelectedNewOwner); }
            set { SetAndRaisePropertyChanged(value, () => SelectedNewOwner); }
        }

        /// <summary>
        /// Gets or sets the selected owner.
        /// </summary>

        public DeclarationOwnerWrapper SelectedOwner
        {
            get { return Get(() => SelectedOwner); }
            set { SetAndRaisePropertyChanged(value, () => SelectedOwner); }
        }

        /// <summary>
        /// Replaces the local list with the server's list and rebuilds the UI from it.
        /// </summary>
        void IMayHaveConflicts.AdoptServerVersion()
        {
            // Clearing the old collection empties any bound view. Nulling the field makes the next
            // Owners read rebuild wrappers, with handlers, from the new Data.
            Owners.Clear();
            owners = null;

            Data = ConflictedData;
            SelectedOwner = Owners.FirstOrDefault();

            // Raised explicitly because Owners has no setter, and bindings must pick up the new
            // collection instance.
            OnPropertyChanged(() => Owners);

            // ReSharper disable once PossibleNullReferenceException
            Document.Data.Owners = (List<DeclarationOwnerPoco>)Data;
            // Copy the logo assets of the owners.
            foreach (var owner in Document.Data.Owners)
            {
                string logoName = owner.Logo;
                // Each owner's logo that names a file is registered with the document container,
                // using its full path under AssetFolder.
                if (!string.IsNullOrWhiteSpace(logoName) && !string.IsNullOrWhiteSpace(AssetFolder))
                {
                    string logoUrl = Path.Combine(AssetFolder,logoName);
                    Document.DocumentContainer.AddAsset(logoName, logoUrl);
                }
            }
            Document.RefreshRenderedDocumentAsync();
        }

        /// <summary>
        /// Keeps the local owners but takes the server's LastChangedDate for each local entry whose
        /// Id matches; server entries with no local match are ignored. More than one local entry
        /// with the same Id makes SingleOrDefault throw.
        /// </summary>
        void IMayHaveConflicts.DiscardChanges()
        {
            foreach (var conflictedDeclarationOwner in ConflictedData)
            {
                var dataViewmodel = Data.SingleOrDefault(it => it.Id == conflictedDeclarationOwner.Id);
                if (dataViewmodel != null)
                {
                    dataViewmodel.LastChangedDate = conflictedDeclarationOwner.LastChangedDate;
                }
            }
            ConflictedData = null;
        }


        /// <summary>
        /// Compares the local Data with the given server list. Only when they differ is that list
        /// kept in ConflictedData for later adoption or discarding; otherwise ConflictedData is
        /// cleared. The result matches IsConflicted.
        /// </summary>
        public bool CheckForConflicts(IList<DeclarationOwnerPoco> conflictPoco)
        {
            ((IMayHaveConflicts)this).IsConflicted = ConflictVerificator.HasConflictsNonRecursive(Data, conflictPoco);
            if (((IMayHaveConflicts)this).IsConflicted)
            {
                ConflictedData = conflictPoco;
                return true;
            }

            ConflictedData = null;
            return false;
        }

        public void SelectFirstOwner()
        {
            // Leaves an existing selection alone and does nothing after disposal, when Owners is
            // null; an empty list leaves the selection null.
            if (SelectedOwner == null && Owners != null)
            {
                SelectedOwner = Owners.FirstOrDefault();
            }
        }

        /// <summary>
        /// Sorts in place by moving items, so an ObservableCollection raises move notifications
        /// instead of being rebuilt. For example, [C, A, B] becomes [A, C, B] after moving A to 0,
        /// then [A, B, C] after moving B to 1.
        /// </summary>
        public static void Sort<T>(ObservableCollection<T> collection, Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            sortableList.Sort(comparison);

            for (int i = 0; i < sortableList.Count; i++)
            {
                collection.Move(collection.IndexOf(sortableList[i]), i);
            }
        }

        #region Overrides of UnloadableViewModel

        /// <summary>
        /// Runs once: the Disposed guard makes repeated calls no-ops. Two commands are disposed,
        /// and the weak-event handlers of every built wrapper are removed before the collection is
        /// dropped.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (Disposed)
            {
                return;
            }
            AddNewOwnerCommand?.Dispose();
            AddSelectedAuthorCommand?.Dispose();
            if (owners != null)
            {
                foreach (var item in owners)
                {
                    WeakEventManager<DeclarationOwnerWrapper, ObjectEventArgs<bool>>.RemoveHandler(item, nameof(DeclarationOwnerWrapper.FirstDeclarationOwnerChanged), OnFirstDeclarationOwnerChanged);
                    if (Document != null)
                    {
                        WeakEventManager<DeclarationOwnerWrapper,EventArgs>.RemoveHandler(item,nameof(DeclarationOwnerWrapper.DocumentUpdateRequired),Document.OnDocumentUpdateRequired);
                    }
                }
                owners = null;
            }

            
            base.Dispose(disposeManaged);
        }

        #endregion

        /// <summary>
        /// Only a change to true acts. The sender keeps the first-owner flag and every other owner
        /// is cleared, so at most one owner stays marked. If clearing the others raises this event
        /// with false, the early return ends it.
        /// </summary>
        private void OnFirstDeclarationOwnerChanged(object sender, ObjectEventArgs<bool> e)
        {
            if (!e.Object)
            {
                return;
            }
            var senderViewmodel = sender as DeclarationOwnerWrapper;
            if (senderViewmodel == null)
            {
                return;
            }
            foreach (var item in Owners.Except(new[] { senderViewmodel }))
            {
                item.IsFirstDeclarationOwner = false;
            }
        }

        /// <summary>
        /// Removes the wrapper and its POCO from both lists, each only if present, so a second call
        /// with the same owner changes nothing. Handlers are detached, and the document is
        /// re-rendered only when one is attached.
        /// </summary>
        private void RemoveOwner(DeclarationOwnerWrapper owner)
        {
            //Again, a designed disposal is safer from animation standpoint than an event-based disposal.
            if (Disposed)
            {
                throw new ObjectDisposedException("Das EPD Dokument wurde bereits disposed!");
            }

            if (owner == null)
            {
                return;
            }
            if (owners.Contains(owner))
            {
                owners.Remove(owner);
            }
            if (Data.Contains(owner.Data))
            {
                Data.Remove(owner.Data);
            }

            WeakEventManager<DeclarationOwnerWrapper, ObjectEventArgs<bool>>.RemoveHandler(owner, nameof(DeclarationOwnerWrapper.FirstDeclarationOwnerChanged), OnFirstDeclarationOwnerChanged);

            if (Document == null)
            {
                return;
            }

            WeakEventManager<DeclarationOwnerWrapper, EventArgs>.RemoveHandler(owner, nameof(DeclarationOwnerWrapper.DocumentUpdateRequired), Document.OnDocumentUpdateRequired);
            Document.RefreshRenderedDocumentAsync();
        }

        private static readonly object _lockObject = new object();
    }
}
