/*
 * Presents one table row as string properties, each backed by a numeric cell object that is looked
 * up by column id. A read formats the cell's nullable double as text. A write parses the text and
 * stores it only when the value really changes, then raises a property change and a
 * document-update notification. The parameter, unit and exponential display flag come from the
 * wrapped row definition, not from the cells. The caller supplies the cell array, and it must hold
 * exactly one cell for each column id a property uses, or the first access to that property
 * throws.
 */
using System.Linq;
using VeldaZo;
using Lie.Client.Domain.Base;

namespace Lie.Client.Domain
{
    /// <summary>
    /// Every cell property follows the same get/set pattern through GetValueFromCell and
    /// SaveValueInCell, and only the column id differs. A new column needs a constant, a property
    /// copying that pattern, and a matching cell in the supplied array.
    /// </summary>
    public class LcaTableRowWrapper : DocumentNotifyingDataWrapper<LcaRowDefinitionPoco>
    {
        /// <summary>
        /// Holds the cells for this row by reference, as given to the constructor. Setters change
        /// the Value of these objects in place, so any other code holding the same cell objects
        /// sees the new values.
        /// </summary>
        private readonly LcaValuePoco[] cells;

        /// <summary>
        /// These are column ids matched against each cell's ColumnProgId, not positions in the
        /// array. The 51 ids are distinct and together cover 1 through 51, but their order here
        /// follows the names, not the numbers; A1A3, for instance, is 27. Reusing an id would make
        /// two properties read and write the same cell.
        /// </summary>
        private const int COLUMN_A1 = 1;
        private const int COLUMN_A1A3 = 27;
        private const int COLUMN_A2 = 2;
        private const int COLUMN_A3 = 3;
        private const int COLUMN_A4 = 4;
        private const int COLUMN_A5 = 5;
        /// <summary>
        /// B1 through B7 take ids 6 through 12. Their three sub-columns each sit in the 31 to 51
        /// block, at 31 + 3 × (n − 1) + (k − 1) for Bnk, so B23 is 31 + 3 + 2 = 36.
        /// </summary>
        private const int COLUMN_B1 = 6;
        private const int COLUMN_B11 = 31;
        private const int COLUMN_B12 = 32;
        private const int COLUMN_B13 = 33;
        private const int COLUMN_B2 = 7;
        private const int COLUMN_B21 = 34;
        private const int COLUMN_B22 = 35;
        private const int COLUMN_B23 = 36;
        private const int COLUMN_B3 = 8;
        private const int COLUMN_B31 = 37;
        private const int COLUMN_B32 = 38;
        private const int COLUMN_B33 = 39;
        private const int COLUMN_B4 = 9;
        private const int COLUMN_B41 = 40;
        private const int COLUMN_B42 = 41;
        private const int COLUMN_B43 = 42;
        private const int COLUMN_B5 = 10;
        private const int COLUMN_B51 = 43;
        private const int COLUMN_B52 = 44;
        private const int COLUMN_B53 = 45;
        private const int COLUMN_B6 = 11;
        private const int COLUMN_B61 = 46;
        private const int COLUMN_B62 = 47;
        private const int COLUMN_B63 = 48;
        private const int COLUMN_B7 = 12;
        private const int COLUMN_B71 = 49;
        private const int COLUMN_B72 = 50;
        private const int COLUMN_B73 = 51;
        private const int COLUMN_C1 = 13;
        private const int COLUMN_C2 = 14;
        /// <summary>
        /// C21 to C23 use 28 to 30, while C31 to C33 and C41 to C43 directly follow their parents,
        /// at 16 to 18 and 20 to 22.
        /// </summary>
        private const int COLUMN_C21 = 28;
        private const int COLUMN_C22 = 29;
        private const int COLUMN_C23 = 30;
        private const int COLUMN_C3 = 15;
        private const int COLUMN_C31 = 16;
        private const int COLUMN_C32 = 17;
        private const int COLUMN_C33 = 18;
        private const int COLUMN_C4 = 19;
        private const int COLUMN_C41 = 20;
        private const int COLUMN_C42 = 21;
        private const int COLUMN_C43 = 22;
        /// <summary>
        /// D takes 23, and D1 to D3 take 24 to 26, just below A1A3's 27.
        /// </summary>
        private const int COLUMN_D = 23;
        private const int COLUMN_D1 = 24;
        private const int COLUMN_D2 = 25;
        private const int COLUMN_D3 = 26;

        /// <summary>
        /// The array is stored without copying or checks. A null array or a missing column id only
        /// shows up later, when a property first looks up its cell.
        /// </summary>
        public LcaTableRowWrapper(LcaRowDefinitionPoco data, LcaValuePoco[] cells) : base(data)
        {
            this.cells = cells;
        }

        /// <summary>
        /// A read gives the cell's number as text, or an empty string when the cell has no value. A
        /// write accepts any text: input that does not parse clears the cell. Nothing is raised
        /// when the parsed value equals the stored one, so setting "1.0" over a stored 1 leaves
        /// bindings and the document untouched.
        /// </summary>
        public string A1
        {
            get { return GetValueFromCell(COLUMN_A1); }
            set
            {
                // SaveValueInCell both writes the cell and reports whether the write changed
                // anything. The notifications below depend on that result, so they fire only for
                // real edits.
                if (SaveValueInCell(COLUMN_A1, value))
                {
                    // Both notifications come after the cell is updated, so a handler that reads
                    // A1 again sees the new value.
                    OnPropertyChanged(() => A1);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// A1A3 reads and writes column 27, not an id next to A1's 1, so the supplied cells must
        /// include that id.
        /// </summary>
        public string A1A3
        {
            get { return GetValueFromCell(COLUMN_A1A3); }
            set
            {
                if (SaveValueInCell(COLUMN_A1A3, value))
                {
                    OnPropertyChanged(() => A1A3);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// A2 to A5 map to ids 2 to 5, matching their digits. Setting one to an empty string or
        /// null clears the cell because parsing fails.
        /// </summary>
        public string A2
        {
            get { return GetValueFromCell(COLUMN_A2); }
            set
            {
                if (SaveValueInCell(COLUMN_A2, value))
                {
                    OnPropertyChanged(() => A2);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string A3
        {
            get { return GetValueFromCell(COLUMN_A3); }
            set
            {
                if (SaveValueInCell(COLUMN_A3, value))
                {
                    OnPropertyChanged(() => A3);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string A4
        {
            get { return GetValueFromCell(COLUMN_A4); }
            set
            {
                if (SaveValueInCell(COLUMN_A4, value))
                {
                    OnPropertyChanged(() => A4);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string A5
        {
            get { return GetValueFromCell(COLUMN_A5); }
            set
            {
                if (SaveValueInCell(COLUMN_A5, value))
                {
                    OnPropertyChanged(() => A5);
                    OnDocumentUpdateRequired();
                }
            }
        }        
        
        /// <summary>
        /// B1 uses id 6, so each top-level B column's id is five more than its digit; B7, for
        /// example, is 12.
        /// </summary>
        public string B1
        {
            get { return GetValueFromCell(COLUMN_B1); }
            set
            {
                if (SaveValueInCell(COLUMN_B1, value))
                {
                    OnPropertyChanged(() => B1);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// B11 has the first sub-column id, 31. By the rule given with the constants, the last one,
        /// B73, is 31 + 18 + 2 = 51.
        /// </summary>
        public string B11
        {
            get { return GetValueFromCell(COLUMN_B11); }
            set
            {
                if (SaveValueInCell(COLUMN_B11, value))
                {
                    OnPropertyChanged(() => B11);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B12
        {
            get { return GetValueFromCell(COLUMN_B12); }
            set
            {
                if (SaveValueInCell(COLUMN_B12, value))
                {
                    OnPropertyChanged(() => B12);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B13
        {
            get { return GetValueFromCell(COLUMN_B13); }
            set
            {
                if (SaveValueInCell(COLUMN_B13, value))
                {
                    OnPropertyChanged(() => B13);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B2
        {
            get { return GetValueFromCell(COLUMN_B2); }
            set
            {
                if (SaveValueInCell(COLUMN_B2, value))
                {
                    OnPropertyChanged(() => B2);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// B21 resolves to 34, the first id of the second three-id block.
        /// </summary>
        public string B21
        {
            get { return GetValueFromCell(COLUMN_B21); }
            set
            {
                if (SaveValueInCell(COLUMN_B21, value))
                {
                    OnPropertyChanged(() => B21);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B22
        {
            get { return GetValueFromCell(COLUMN_B22); }
            set
            {
                if (SaveValueInCell(COLUMN_B22, value))
                {
                    OnPropertyChanged(() => B22);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B23
        {
            get { return GetValueFromCell(COLUMN_B23); }
            set
            {
                if (SaveValueInCell(COLUMN_B23, value))
                {
                    OnPropertyChanged(() => B23);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B3
        {
            get { return GetValueFromCell(COLUMN_B3); }
            set
            {
                if (SaveValueInCell(COLUMN_B3, value))
                {
                    OnPropertyChanged(() => B3);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// B31 sits at 37, three past B21's 34, since each B parent owns one three-id block.
        /// </summary>
        public string B31
        {
            get { return GetValueFromCell(COLUMN_B31); }
            set
            {
                if (SaveValueInCell(COLUMN_B31, value))
                {
                    OnPropertyChanged(() => B31);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B32
        {
            get { return GetValueFromCell(COLUMN_B32); }
            set
            {
                if (SaveValueInCell(COLUMN_B32, value))
                {
                    OnPropertyChanged(() => B32);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B33
        {
            get { return GetValueFromCell(COLUMN_B33); }
            set
            {
                if (SaveValueInCell(COLUMN_B33, value))
                {
                    OnPropertyChanged(() => B33);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B4
        {
            get { return GetValueFromCell(COLUMN_B4); }
            set
            {
                if (SaveValueInCell(COLUMN_B4, value))
                {
                    OnPropertyChanged(() => B4);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B41
        {
            get { return GetValueFromCell(COLUMN_B41); }
            set
            {
                if (SaveValueInCell(COLUMN_B41, value))
                {
                    OnPropertyChanged(() => B41);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B42
        {
            get { return GetValueFromCell(COLUMN_B42); }
            set
            {
                if (SaveValueInCell(COLUMN_B42, value))
                {
                    OnPropertyChanged(() => B42);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B43
        {
            get { return GetValueFromCell(COLUMN_B43); }
            set
            {
                if (SaveValueInCell(COLUMN_B43, value))
                {
                    OnPropertyChanged(() => B43);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B5
        {
            get { return GetValueFromCell(COLUMN_B5); }
            set
            {
                if (SaveValueInCell(COLUMN_B5, value))
                {
                    OnPropertyChanged(() => B5);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B51
        {
            get { return GetValueFromCell(COLUMN_B51); }
            set
            {
                if (SaveValueInCell(COLUMN_B51, value))
                {
                    OnPropertyChanged(() => B51);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B52
        {
            get { return GetValueFromCell(COLUMN_B52); }
            set
            {
                if (SaveValueInCell(COLUMN_B52, value))
                {
                    OnPropertyChanged(() => B52);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B53
        {
            get { return GetValueFromCell(COLUMN_B53); }
            set
            {
                if (SaveValueInCell(COLUMN_B53, value))
                {
                    OnPropertyChanged(() => B53);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B6
        {
            get { return GetValueFromCell(COLUMN_B6); }
            set
            {
                if (SaveValueInCell(COLUMN_B6, value))
                {
                    OnPropertyChanged(() => B6);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B61
        {
            get { return GetValueFromCell(COLUMN_B61); }
            set
            {
                if (SaveValueInCell(COLUMN_B61, value))
                {
                    OnPropertyChanged(() => B61);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B62
        {
            get { return GetValueFromCell(COLUMN_B62); }
            set
            {
                if (SaveValueInCell(COLUMN_B62, value))
                {
                    OnPropertyChanged(() => B62);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B63
        {
            get { return GetValueFromCell(COLUMN_B63); }
            set
            {
                if (SaveValueInCell(COLUMN_B63, value))
                {
                    OnPropertyChanged(() => B63);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B7
        {
            get { return GetValueFromCell(COLUMN_B7); }
            set
            {
                if (SaveValueInCell(COLUMN_B7, value))
                {
                    OnPropertyChanged(() => B7);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// B71 at 49 starts the last block, whose final id, 51, is the largest one used in this
        /// row.
        /// </summary>
        public string B71
        {
            get { return GetValueFromCell(COLUMN_B71); }
            set
            {
                if (SaveValueInCell(COLUMN_B71, value))
                {
                    OnPropertyChanged(() => B71);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B72
        {
            get { return GetValueFromCell(COLUMN_B72); }
            set
            {
                if (SaveValueInCell(COLUMN_B72, value))
                {
                    OnPropertyChanged(() => B72);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string B73
        {
            get { return GetValueFromCell(COLUMN_B73); }
            set
            {
                if (SaveValueInCell(COLUMN_B73, value))
                {
                    OnPropertyChanged(() => B73);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// C1 uses 13, the id right after B7's 12.
        /// </summary>
        public string C1
        {
            get { return GetValueFromCell(COLUMN_C1); }
            set
            {
                if (SaveValueInCell(COLUMN_C1, value))
                {
                    OnPropertyChanged(() => C1);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C2
        {
            get { return GetValueFromCell(COLUMN_C2); }
            set
            {
                if (SaveValueInCell(COLUMN_C2, value))
                {
                    OnPropertyChanged(() => C2);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// C21 to C23 are the only C sub-columns outside the 13 to 23 range, at 28 to 30.
        /// </summary>
        public string C21
        {
            get { return GetValueFromCell(COLUMN_C21); }
            set
            {
                if (SaveValueInCell(COLUMN_C21, value))
                {
                    OnPropertyChanged(() => C21);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C22
        {
            get { return GetValueFromCell(COLUMN_C22); }
            set
            {
                if (SaveValueInCell(COLUMN_C22, value))
                {
                    OnPropertyChanged(() => C22);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C23
        {
            get { return GetValueFromCell(COLUMN_C23); }
            set
            {
                if (SaveValueInCell(COLUMN_C23, value))
                {
                    OnPropertyChanged(() => C23);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C3
        {
            get { return GetValueFromCell(COLUMN_C3); }
            set
            {
                if (SaveValueInCell(COLUMN_C3, value))
                {
                    OnPropertyChanged(() => C3);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// C31 uses 16, right after C3's 15. C32 and C33 continue at 17 and 18, before C4 takes 19.
        /// </summary>
        public string C31
        {
            get { return GetValueFromCell(COLUMN_C31); }
            set
            {
                if (SaveValueInCell(COLUMN_C31, value))
                {
                    OnPropertyChanged(() => C31);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C32
        {
            get { return GetValueFromCell(COLUMN_C32); }
            set
            {
                if (SaveValueInCell(COLUMN_C32, value))
                {
                    OnPropertyChanged(() => C32);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C33
        {
            get { return GetValueFromCell(COLUMN_C33); }
            set
            {
                if (SaveValueInCell(COLUMN_C33, value))
                {
                    OnPropertyChanged(() => C33);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C4
        {
            get { return GetValueFromCell(COLUMN_C4); }
            set
            {
                if (SaveValueInCell(COLUMN_C4, value))
                {
                    OnPropertyChanged(() => C4);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// C41 at 20 follows C4's 19, and C43 at 22 is directly followed by D's 23.
        /// </summary>
        public string C41
        {
            get { return GetValueFromCell(COLUMN_C41); }
            set
            {
                if (SaveValueInCell(COLUMN_C41, value))
                {
                    OnPropertyChanged(() => C41);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C42
        {
            get { return GetValueFromCell(COLUMN_C42); }
            set
            {
                if (SaveValueInCell(COLUMN_C42, value))
                {
                    OnPropertyChanged(() => C42);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string C43
        {
            get { return GetValueFromCell(COLUMN_C43); }
            set
            {
                if (SaveValueInCell(COLUMN_C43, value))
                {
                    OnPropertyChanged(() => C43);
                    OnDocumentUpdateRequired();
                }
            }
        }
        

        /// <summary>
        /// D maps to 23, and its sub-columns D1 to D3 follow at 24 to 26.
        /// </summary>
        public string D
        {
            get { return GetValueFromCell(COLUMN_D); }
            set
            {
                if (SaveValueInCell(COLUMN_D, value))
                {
                    OnPropertyChanged(() => D);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string D1
        {
            get { return GetValueFromCell(COLUMN_D1); }
            set
            {
                if (SaveValueInCell(COLUMN_D1, value))
                {
                    OnPropertyChanged(() => D1);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string D2
        {
            get { return GetValueFromCell(COLUMN_D2); }
            set
            {
                if (SaveValueInCell(COLUMN_D2, value))
                {
                    OnPropertyChanged(() => D2);
                    OnDocumentUpdateRequired();
                }
            }
        }

        public string D3
        {
            get { return GetValueFromCell(COLUMN_D3); }
            set
            {
                if (SaveValueInCell(COLUMN_D3, value))
                {
                    OnPropertyChanged(() => D3);
                    OnDocumentUpdateRequired();
                }
            }
        }

        /// <summary>
        /// Read-only and taken straight from the row definition, so this class never raises a
        /// change notification for it.
        /// </summary>
        public string Parameter {
            get { return Data.Parameter; }
        }

        /// <summary>
        /// Unlike the cell properties, this flag lives on the row definition. It raises the same
        /// two notifications, but only when the value flips.
        /// </summary>
        public bool ShowExponential
        {
            get { return Data.ShowExponential; }
            set
            {
                // Skipping identical writes keeps a repeated binding write from marking the
                // document as needing an update.
                if (value == Data.ShowExponential)
                {
                    return;
                }

                Data.ShowExponential = value;
                OnPropertyChanged(() => ShowExponential);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// UnitCode and UnitId are read-only views of the row definition and do not touch the
        /// cells.
        /// </summary>
        public string UnitCode {
            get { return Data.UnitCode; }
        }

        public int UnitId {
            get { return Data.UnitId; }
        }

        /// <summary>
        /// Single scans the whole array on each call and throws InvalidOperationException when no
        /// cell, or more than one cell, has the id. So the array must hold each id exactly once. A
        /// setter scans twice: once to compare and once to write.
        /// </summary>
        private LcaValuePoco Cell(int columnProgId)
        {
            return cells.Single(it => it.ColumnProgId == columnProgId);
        }

        /// <summary>
        /// A cell without a value becomes an empty string, since ToString on an empty nullable
        /// returns "". Formatting uses the current culture, as does the parsing in SaveValueInCell.
        /// So 2.5 may appear as "2,5" and still parse back to 2.5 under that same culture.
        /// </summary>
        private string GetValueFromCell(int cellId)
        {
            return Cell(cellId).Value.ToString();
        }

        /// <summary>
        /// Returns true only after storing a value that differs from the current one. A change
        /// between empty and a number counts as a difference.
        /// </summary>
        private bool SaveValueInCell(int cellId, string value)
        {
            double result;
            // Any text that does not parse, including null, an empty string or "abc", becomes
            // null; "2.50" becomes 2.5.
            double? newVal = double.TryParse(value, out result) ? result : (double?) null;
            double? currentVal = Cell(cellId).Value;
            // GetValueOrDefault maps null to 0, so the HasValue check is what separates an empty
            // cell from a zero. An empty cell set to "0" gives 0 == 0 but false versus true, so
            // the 0 is stored. "0.0" over a stored 0 matches on both and returns false.
            if ((currentVal.GetValueOrDefault() == newVal.GetValueOrDefault()) && (currentVal.HasValue == newVal.HasValue))
            {
                return false;
            }

            // The cell is looked up again here rather than reusing the earlier result, so the
            // write goes through a second scan of the array.
            Cell(cellId).Value = newVal;
            return true;
        }
    }
}
