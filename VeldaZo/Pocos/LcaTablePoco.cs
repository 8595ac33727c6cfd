using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// One LCA result table. Values is row-major: one value per column of LcaPoco.TableColumns
    /// (hidden columns included) for each row, rows in the order of Rows.
    /// </summary>
    [DataContract(IsReference = true)]
    public class LcaTablePoco : DataObject
    {
        public LcaTablePoco()
        {
            Rows = new List<LcaRowDefinitionPoco>();
            Values = new List<LcaValuePoco>();
        }

        [DataMember]
        public LcaTableType TableType { get; set; }

        [DataMember]
        public List<LcaRowDefinitionPoco> Rows { get; set; }

        [DataMember]
        public List<LcaValuePoco> Values { get; set; }

        /// <summary>
        /// The cells of one row of the table, one per column; they are the table's own value
        /// objects, so writing to them changes the table.
        /// </summary>
        public static LcaValuePoco[] GetCells(LcaTablePoco table, LcaRowDefinitionPoco row, int columnCount)
        {
            int rowIndex = table.Rows.IndexOf(row);
            if (rowIndex < 0)
            {
                throw new ArgumentException("The row is not part of the table.", "row");
            }
            return table.Values.Skip(rowIndex * columnCount).Take(columnCount).ToArray();
        }
    }
}
