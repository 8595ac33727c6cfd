/*
 * Presents the column layout of one LCA record as bindable switches and reports every change as a
 * document-update event. Column wrappers are built once from the record's TableColumns on first
 * access of Columns, and each wrapper's own update event is forwarded through this object. Each
 * Is...Enabled property reads and writes the visibility of the wrapper named by its fixed key,
 * raises its own change and VisibleColumnPaths, and asks for a document update. Both commands run
 * on background tasks. One saves a culture-specific Excel template from the online service; the
 * other imports a chosen file into the record and pushes the imported visibilities back through
 * the wrappers.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Talsara.EventArgs;

using Talsara.Localization;
using Talsara.UI.Commands;

using VeldaZo;
using VeldaZo.Enums;

using JetBrains.Annotations;
using Lie.Client.Domain.Base;
using Lie.Client.Properties;
using Lie.Client.Tools;
using Lie.Client.ViewModels;

using Talsara.Wpf.Tools;

#endregion Namespace Imports

namespace Lie.Client.Domain
{
    /// <summary>
    /// Name, Value, Unit, IsVerified and the column switches write straight into the record or its
    /// column wrappers, so this class has no separate save step.
    /// </summary>
    public class LcaColumnSettings : ObservableObjectWithDocumentUpdates
    {
        private readonly LcaPoco lca;

        /// <summary>
        /// A null record is rejected at once, because every property and the lazy column build read
        /// through it.
        /// </summary>
        public LcaColumnSettings([NotNull] LcaPoco lca)
        {
            if (lca == null)
            {
                throw new ArgumentNullException("lca");
            }

            this.lca = lca;
            // Re-raises ImportNote whenever the localization changes, so the note is read again in
            // the new language.
            LocalizationHelper.LocalizationChanged += LocalizationHelperOnLocalizationChanged;
        }

        public ICommand DownloadExcelTemplateCommand
        {
            // Created on first read and then reused, so bindings get the same command instance
            // each time.
            get { return downloadExcelTemplateCommand ?? (downloadExcelTemplateCommand = new RelayCommand(DownloadExcelTemplate)); }
        }

        public ICommand ImportExcelFileCommand
        {
            get { return importExcelFileCommand ?? (importExcelFileCommand = new RelayCommand(ImportExcelFile)); }
        }

        public int ColumnCount
        {
            get
            {
                if (Columns == null)
                {
                    return 0;
                }

                // Counts the wrappers in the cached array. Reading this can trigger the first
                // build of Columns.
                return Columns.Count();
            }
        }

        public IEnumerable<LcaTableColumnWrapper> Columns
        {
            get
            {
                // Double-checked lazy build. The outer test skips the lock once the array exists.
                // The inner test stops a thread that waited on the lock from building and
                // subscribing a second set of wrappers.
                if (columns == null)
                {
                    lock (lockObject)
                    {
                        if (columns == null)
                        {
                            // The array is a snapshot of TableColumns at first access, kept in the
                            // record's order. Definitions added to or removed from the record
                            // later get no wrapper here, and every lookup by name sees only this
                            // snapshot.
                            columns = lca.TableColumns
                                         .Select(r => new LcaTableColumnWrapper(r))
                                         .ToArray();
                            foreach (LcaTableColumnWrapper c in columns)
                            {
                                // Subscribes through WPF's WeakEventManager, which finds the event
                                // by this exact name string and holds the listener weakly, so a
                                // wrapper does not keep this object alive. Any wrapper update
                                // becomes this object's DocumentUpdateRequired.
                                WeakEventManager<LcaTableColumnWrapper, System.EventArgs>.AddHandler(c, "DocumentUpdateRequired", FireDocumentUpdateRequired);
                            }
                        }
                    }
                }
                return columns;
            }
        }

        public bool IsA13Together
        {
            // True only when a column named A1A3 exists and is visible. The separate A1, A2 and A3
            // columns are not consulted.
            get { return IsColumnVisible("A1A3"); }
            set
            {
                // With no A1A3 column the getter stays false, so setting true passes this check
                // every time and hides A1 to A3 again.
                if (IsA13Together == value)
                {
                    return;
                }
                // Switches between the combined column and the three single ones. True shows A1A3
                // and hides A1, A2 and A3; false does the reverse. Each call also raises
                // VisibleColumnPaths and a document update, so when all four columns exist one
                // change produces five document-update events, counting the one below.
                SetColumnVisibility("A1A3", value);
                SetColumnVisibility("A1", !value);
                SetColumnVisibility("A2", !value);
                SetColumnVisibility("A3", !value);
                OnPropertyChanged(() => IsA13Together);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// Every Is...Enabled switch below follows this pattern. The getter reports false for a
        /// missing column, and the setter returns early without events when the value is unchanged.
        /// Otherwise it writes the wrapper, raises its own name and requests a second document
        /// update after the one SetColumnVisibility already raised.
        /// </summary>
        public bool IsA4Enabled
        {
            get { return IsColumnVisible("A4"); }
            set
            {
                if (IsA4Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("A4", value);
                OnPropertyChanged(() => IsA4Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsA5Enabled
        {
            get { return IsColumnVisible("A5"); }
            set
            {
                if (IsA5Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("A5", value);
                OnPropertyChanged(() => IsA5Enabled);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// The key must equal the column Name exactly. The import loop raises Is{Name}Enabled, so
        /// this property name must keep matching its key for an imported B1 visibility to refresh.
        /// </summary>
        public bool IsB1Enabled
        {
            get { return IsColumnVisible("B1"); }
            set
            {
                if (IsB1Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B1", value);
                OnPropertyChanged(() => IsB1Enabled);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// B11, B12 and B13 are columns of their own. Names are compared whole, so the key B1 never
        /// matches B11.
        /// </summary>
        public bool IsB11Enabled
        {
            get { return IsColumnVisible("B11"); }
            set
            {
                if (IsB11Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B11", value);
                OnPropertyChanged(() => IsB11Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB12Enabled
        {
            get { return IsColumnVisible("B12"); }
            set
            {
                if (IsB12Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B12", value);
                OnPropertyChanged(() => IsB12Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB13Enabled
        {
            get { return IsColumnVisible("B13"); }
            set
            {
                if (IsB13Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B13", value);
                OnPropertyChanged(() => IsB13Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB2Enabled
        {
            get { return IsColumnVisible("B2"); }
            set
            {
                if (IsB2Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B2", value);
                OnPropertyChanged(() => IsB2Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB21Enabled
        {
            get { return IsColumnVisible("B21"); }
            set
            {
                if (IsB21Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B21", value);
                OnPropertyChanged(() => IsB21Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB22Enabled
        {
            get { return IsColumnVisible("B22"); }
            set
            {
                if (IsB22Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B22", value);
                OnPropertyChanged(() => IsB22Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB23Enabled
        {
            get { return IsColumnVisible("B23"); }
            set
            {
                if (IsB23Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B23", value);
                OnPropertyChanged(() => IsB23Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB3Enabled
        {
            get { return IsColumnVisible("B3"); }
            set
            {
                if (IsB3Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B3", value);
                OnPropertyChanged(() => IsB3Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB31Enabled
        {
            get { return IsColumnVisible("B31"); }
            set
            {
                if (IsB31Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B31", value);
                OnPropertyChanged(() => IsB31Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB32Enabled
        {
            get { return IsColumnVisible("B32"); }
            set
            {
                if (IsB32Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B32", value);
                OnPropertyChanged(() => IsB32Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB33Enabled
        {
            get { return IsColumnVisible("B33"); }
            set
            {
                if (IsB33Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B33", value);
                OnPropertyChanged(() => IsB33Enabled);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// B4 is switched alone. Turning it off leaves B41, B42 and B43 as they are; the same holds
        /// for every parent and child key here.
        /// </summary>
        public bool IsB4Enabled
        {
            get { return IsColumnVisible("B4"); }
            set
            {
                if (IsB4Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B4", value);
                OnPropertyChanged(() => IsB4Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB41Enabled
        {
            get { return IsColumnVisible("B41"); }
            set
            {
                if (IsB41Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B41", value);
                OnPropertyChanged(() => IsB41Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB42Enabled
        {
            get { return IsColumnVisible("B42"); }
            set
            {
                if (IsB42Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B42", value);
                OnPropertyChanged(() => IsB42Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB43Enabled
        {
            get { return IsColumnVisible("B43"); }
            set
            {
                if (IsB43Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B43", value);
                OnPropertyChanged(() => IsB43Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB5Enabled
        {
            get { return IsColumnVisible("B5"); }
            set
            {
                if (IsB5Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B5", value);
                OnPropertyChanged(() => IsB5Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB51Enabled
        {
            get { return IsColumnVisible("B51"); }
            set
            {
                if (IsB51Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B51", value);
                OnPropertyChanged(() => IsB51Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB52Enabled
        {
            get { return IsColumnVisible("B52"); }
            set
            {
                if (IsB52Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B52", value);
                OnPropertyChanged(() => IsB52Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB53Enabled
        {
            get { return IsColumnVisible("B53"); }
            set
            {
                if (IsB53Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B53", value);
                OnPropertyChanged(() => IsB53Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB6Enabled
        {
            get { return IsColumnVisible("B6"); }
            set
            {
                if (IsB6Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B6", value);
                OnPropertyChanged(() => IsB6Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB61Enabled
        {
            get { return IsColumnVisible("B61"); }
            set
            {
                if (IsB61Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B61", value);
                OnPropertyChanged(() => IsB61Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB62Enabled
        {
            get { return IsColumnVisible("B62"); }
            set
            {
                if (IsB62Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B62", value);
                OnPropertyChanged(() => IsB62Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB63Enabled
        {
            get { return IsColumnVisible("B63"); }
            set
            {
                if (IsB63Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B63", value);
                OnPropertyChanged(() => IsB63Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB7Enabled
        {
            get { return IsColumnVisible("B7"); }
            set
            {
                if (IsB7Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B7", value);
                OnPropertyChanged(() => IsB7Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB71Enabled
        {
            get { return IsColumnVisible("B71"); }
            set
            {
                if (IsB71Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B71", value);
                OnPropertyChanged(() => IsB71Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB72Enabled
        {
            get { return IsColumnVisible("B72"); }
            set
            {
                if (IsB72Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B72", value);
                OnPropertyChanged(() => IsB72Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsB73Enabled
        {
            get { return IsColumnVisible("B73"); }
            set
            {
                if (IsB73Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("B73", value);
                OnPropertyChanged(() => IsB73Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC1Enabled
        {
            get { return IsColumnVisible("C1"); }
            set
            {
                if (IsC1Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C1", value);
                OnPropertyChanged(() => IsC1Enabled);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// Declaration order has no effect. Lookup is by name, and VisibleColumnPaths follows the
        /// record's column order.
        /// </summary>
        public bool IsC21Enabled
        {
            get { return IsColumnVisible("C21"); }
            set
            {
                if (IsC21Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C21", value);
                OnPropertyChanged(() => IsC21Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC22Enabled
        {
            get { return IsColumnVisible("C22"); }
            set
            {
                if (IsC22Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C22", value);
                OnPropertyChanged(() => IsC22Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC23Enabled
        {
            get { return IsColumnVisible("C23"); }
            set
            {
                if (IsC23Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C23", value);
                OnPropertyChanged(() => IsC23Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC2Enabled
        {
            get { return IsColumnVisible("C2"); }
            set
            {
                if (IsC2Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C2", value);
                OnPropertyChanged(() => IsC2Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC31Enabled
        {
            get { return IsColumnVisible("C31"); }
            set
            {
                if (IsC31Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C31", value);
                OnPropertyChanged(() => IsC31Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC32Enabled
        {
            get { return IsColumnVisible("C32"); }
            set
            {
                if (IsC32Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C32", value);
                OnPropertyChanged(() => IsC32Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC33Enabled
        {
            get { return IsColumnVisible("C33"); }
            set
            {
                if (IsC33Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C33", value);
                OnPropertyChanged(() => IsC33Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC3Enabled
        {
            get { return IsColumnVisible("C3"); }
            set
            {
                if (IsC3Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C3", value);
                OnPropertyChanged(() => IsC3Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC41Enabled
        {
            get { return IsColumnVisible("C41"); }
            set
            {
                if (IsC41Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C41", value);
                OnPropertyChanged(() => IsC41Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC42Enabled
        {
            get { return IsColumnVisible("C42"); }
            set
            {
                if (IsC42Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C42", value);
                OnPropertyChanged(() => IsC42Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC43Enabled
        {
            get { return IsColumnVisible("C43"); }
            set
            {
                if (IsC43Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C43", value);
                OnPropertyChanged(() => IsC43Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsC4Enabled
        {
            get { return IsColumnVisible("C4"); }
            set
            {
                if (IsC4Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("C4", value);
                OnPropertyChanged(() => IsC4Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsD1Enabled
        {
            get { return IsColumnVisible("D1"); }
            set
            {
                if (IsD1Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("D1", value);
                OnPropertyChanged(() => IsD1Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsD2Enabled
        {
            get { return IsColumnVisible("D2"); }
            set
            {
                if (IsD2Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("D2", value);
                OnPropertyChanged(() => IsD2Enabled);
                OnDocumentUpdateRequired();
            }
        }

        public bool IsD3Enabled
        {
            get { return IsColumnVisible("D3"); }
            set
            {
                if (IsD3Enabled == value)
                {
                    return;
                }
                SetColumnVisibility("D3", value);
                OnPropertyChanged(() => IsD3Enabled);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// Holds the last import error text. ImportExcelFile clears it to empty at the start of
        /// each import and fills it from the exception message on failure, from inside its
        /// background task.
        /// </summary>
        public string StatusMessage
        {
            get { return Get(() => StatusMessage); }
            set { SetAndRaisePropertyChanged(value, () => StatusMessage); }
        }

        public string ImportNote
        {
            // Puts the fixed number 21 into the first placeholder of the localized template. The
            // text is computed on each read, so it reflects the current language once the
            // ImportNote change is raised.
            get { return string.Format(LocalizationHelper.GetLocalizedString(() => Resources.LcaTableConfigurationExcelTemplateNote), 21); }
        }

        public bool IsDEnabled
        {
            // The key D differs from D1, D2 and D3 and toggles only the column named exactly D.
            get { return IsColumnVisible("D"); }
            set
            {
                if (IsDEnabled == value)
                {
                    return;
                }
                SetColumnVisibility("D", value);
                OnPropertyChanged(() => IsDEnabled);
                OnDocumentUpdateRequired();
            }
        }

        public string[] VisibleColumnPaths
        {
            get
            {
                if (Columns == null)
                {
                    return null;
                }
                // Recomputed on every read from the wrapper snapshot, in record order. For
                // example, with columns A1, A2 and B1, where only A2 and B1 are visible, it
                // returns ["A2", "B1"].
                return Columns.Where(c => c.IsVisible)
                              .Select(c => c.Name)
                              .ToArray();
            }
        }

        public bool IsVerified
        {
            // Passes straight through to the record. Unlike Name, Value and Unit, the setter
            // raises no property change and no document update.
            get { return lca.IsVerified; }
            set { lca.IsVerified = value; }
        }

        /// <summary>
        /// The value is true only when the open document's status is InVerification and the signed-in
        /// role is exactly "Inspector" (case-sensitive). It is static and reads global state, so a
        /// binding will not update on its own when status or login changes.
        /// </summary>
        public static bool CanChangeVerified
        {
            get
            {
                if (!new HashSet<EpdStatus> { EpdStatus.InVerification }.Contains(EditViewModel.Instance.Document.Data.Status))
                {
                    return false;
                }
                return OnlineServices.Authentication.AuthenticatedRole == "Inspector";
            }
        }

        public string Name
        {
            get { return lca.Name; }
            set
            {
                // Equal values return early, so assigning the current value fires no change and no
                // document update. Value and Unit below use the same guard.
                if (lca.Name == value)
                {
                    return;
                }
                lca.Name = value;
                OnPropertyChanged(() => lca.Name);
                OnDocumentUpdateRequired();
            }
        }

        public string Value
        {
            get { return lca.Value; }
            set
            {
                if (lca.Value == value)
                {
                    return;
                }
                lca.Value = value;
                OnPropertyChanged(() => lca.Value);
                OnDocumentUpdateRequired();
            }
        }

        public string Unit
        {
            get { return lca.Unit; }
            set
            {
                if (lca.Unit == value)
                {
                    return;
                }
                lca.Unit = value;
                OnPropertyChanged(() => lca.Unit);
                OnDocumentUpdateRequired();
            }
        }

        private static void DownloadExcelTemplate()
        {
            // Runs on a background task. The template is fetched for the document's culture before
            // the save dialog opens, so a cancelled dialog (a blank or whitespace name) still
            // costs the download but writes nothing.
            Task.Factory.StartNew(() =>
                {
                    // Reaches the open document through EditViewModel.Instance, so a document must
                    // be loaded when the command runs.
                    string culture = EditViewModel.Instance.Document.DocumentContainer.Document.Culture;
                    byte[] content = OnlineServices.EpdDocumentService.Instance.LoadLcaExcelTemplate(culture);
                    string filename = DialogHelper.GetSaveFilename("xls");
                    if (string.IsNullOrWhiteSpace(filename))
                    {
                        return;
                    }
                    // Writes the bytes as returned and replaces any existing file of that name.
                    File.WriteAllBytes(filename, content);
                });
        }

        private void ImportExcelFile()
        {
            // The whole import runs on a background task, including the open dialog, the status
            // updates and the property-change raises at the end.
            Task.Factory.StartNew(() =>
                {
                    //Reset status:
                    StatusMessage = string.Empty;
                    string filename = DialogHelper.GetOpenFilename("xls");
                    // A blank or whitespace path ends the import with the status already cleared
                    // and the record untouched.
                    if (string.IsNullOrWhiteSpace(filename))
                    {
                        return;
                    }
                    var fileInfo = new FileInfo(filename);
                    // A path that no longer exists ends the import silently and leaves
                    // StatusMessage empty.
                    if (!fileInfo.Exists)
                    {
                        return;
                    }
                    try
                    {
                        // The import writes into the record itself. On any exception only its
                        // message is shown, and the visibility sync below is skipped.
                        ExcelImportHelper.ImportLcaExcelTemplate(lca, fileInfo);
                    }
                    catch (Exception ex)
                    {
                        StatusMessage = ex.Message;
                        return;
                    }

                    //Update UI:

                    //Update all column visibilities:
                    foreach (LcaColumnDefinitionPoco col in lca.TableColumns)
                    {
                        // The import changes the record's definitions behind the wrappers. Each
                        // visibility is copied back through its wrapper, and "Is{Name}Enabled" is
                        // raised, for example "IsB21Enabled" for column B21. A1A3 maps to
                        // "IsA1A3Enabled", which is not a property here, so IsA13Together is
                        // raised after the loop.
                        string colName = col.Name;
                        bool isVisible = col.IsVisible;
                        // For each imported column, SetColumnVisibility also raises
                        // VisibleColumnPaths and a document update, so a record with 40 columns
                        // yields 40 of each. A name with no wrapper is skipped there but still
                        // gets its Is{Name}Enabled raise.
                        SetColumnVisibility(colName, isVisible);
                        string propName = string.Format("Is{0}Enabled", colName);
                        // Raised by string, so it refreshes a binding only if a property with
                        // exactly that name exists.
                        OnPropertyChanged(propName);
                    }
                    OnPropertyChanged(() => IsA13Together);
                });
        }

        private bool IsColumnVisible(string columnName)
        {
            // Names are compared with case-sensitive string equality and the first match wins. A
            // name with no wrapper reads as hidden.
            LcaTableColumnWrapper col = Columns.FirstOrDefault(c => c.Name == columnName);
            if (col == null)
            {
                return false;
            }
            return col.IsVisible;
        }

        private void SetColumnVisibility(string columnName, bool visible)
        {
            LcaTableColumnWrapper col = Columns.FirstOrDefault(c => c.Name == columnName);
            if (col == null)
            {
                // Unknown names are ignored and raise no event. A setter for a column this record
                // lacks changes nothing here, yet still raises its own change and document update.
                return;
            }
            // There is no equality check here. The callers compare first, except the import loop,
            // which writes every column.
            col.IsVisible = visible;

            OnPropertyChanged(() => VisibleColumnPaths);
            OnDocumentUpdateRequired();
        }

        /// <summary>
        /// Guards only the first build of the columns array.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// Null until Columns is first read, then fixed for the life of this object.
        /// </summary>
        private LcaTableColumnWrapper[] columns;
        private ICommand downloadExcelTemplateCommand;
        private ICommand importExcelFileCommand;

        private void FireDocumentUpdateRequired(object sender, System.EventArgs e)
        {
            // Drops the wrapper's sender and arguments. Listeners see this settings object as the
            // sender, with empty arguments.
            OnDocumentUpdateRequired();
        }

        private void LocalizationHelperOnLocalizationChanged(object sender, ObjectEventArgs<CultureInfo> objectEventArgs)
        {
            // ImportNote is the only property here that depends on the language, so it is the only
            // one refreshed.
            OnPropertyChanged(() => ImportNote);
        }
    }
}
