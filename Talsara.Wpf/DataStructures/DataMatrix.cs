using System.Collections;
using System.Collections.Generic;

namespace Talsara.Wpf.DataStructures
{
    /// <summary>
    /// A table source whose enumeration yields the rows, with each row an object[] laid out to
    /// match Columns. Rows must be set before enumerating.
    /// </summary>
    public sealed class DataMatrix : IEnumerable
    {
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Rows.GetEnumerator();
        }

        public List<MatrixColumn> Columns { get; set; }

        public List<object[]> Rows { get; set; }
    }

    /// <summary>
    /// Describes a single column: its header, its format, its binding path into the row and whether
    /// it can be edited.
    /// </summary>
    public sealed class MatrixColumn
    {
        /// <summary>
        /// Namen der Spalte
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Format der Datenelemete dieser Spalte  
        /// </summary>
        public string StringFormat { get; set; }
        /// <summary>
        /// Tag der Spalte 
        /// </summary>
        public object Tag { get; set; }
        /// <summary>
        /// Bindungspfad für den zu bind. Property  
        /// </summary>
        public string BindingPath { get; set; }
        /// <summary>
        /// Gibt an ob die Daten in der Spalte änderbar sind 
        /// </summary>
        public bool ReadOnly { get; set; }
    }
}
