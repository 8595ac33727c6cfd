using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ninject.Infrastructure.Language;

namespace Talsara.DataStructures
{
    /// <summary>
    /// Äußere einfache 2-Dimensionale Matrix, die nur eine Wrapperstruktur um ein intern voll zusammenhängendes Array ist.
    /// 
    /// Anwendungsbeispiele sind Bilder, die als Double[Channel, Pixel] zusammengefaßt werden können!
    /// </summary>
    /// <remarks>
    /// Dies ist deswegen sinnvoll, weil 2-Dimensionale Arrays intern eine negative Cache Aufteilung haben und unnötig viel Speicher fressen!
    /// <br />Ziel ist es also ein einfaches triviales 1-Dimensionales Array in ein SICHT-bezogenes 2-Dimensionales Material zu verwandeln!
    /// </remarks>
    public class SuperMatrix<T> : IEnumerable<T>, IEnumerable
    {
        /// <summary>
        /// The element layout is row-major: (row, column) is at row * Columns + column.
        /// </summary>
        private readonly T[] data;
        /// <summary>
        /// Columns and Rows always satisfy Columns * Rows == data.Length after construction,
        /// because each setter recomputes the other value.
        /// </summary>
        private int columns = 1;
        private int rows = 1;

        public SuperMatrix(IEnumerable<T> data, int columns = 1)
        {
            if (data == null) throw new ArgumentNullException("data");
            // An array that is passed in is used directly, so writes through the indexer show up
            // in the caller's array and the reverse; any other sequence is copied once.
            this.data = data as T[] ?? data.ToArray();
            // Goes through the setter, so a column count that does not divide the data length
            // makes the constructor throw. Empty data throws for any count except those that
            // divide 0, and every count does.
            Columns = columns;
        }

        /// <summary>
        /// Die Anzahl der Columns, diese kann auch nachträglich geändert werden.
        /// 
        /// Es besteht beim Ändern allerdings eine Exception-Gefahr in dem Sinne, das nur div-Ganze Column größen möglich sind.
        /// </summary>
        public int Columns
        {
            get { return columns; }
            set
            {
                if (value < 1) throw new InvalidOperationException("Die Column Anzahl kann nicht negativ sein!");
                // Example: 12 elements accept 1, 2, 3, 4, 6 or 12 columns; 5 throws and leaves the
                // old shape unchanged.
                if (data.Length % value != 0) throw new InvalidOperationException("Die Column Anzahl passt nicht zu den internen Daten!");
                columns = value;
                // Changing the column count only reinterprets the same flat data; nothing is
                // moved.
                rows = data.Length / value;
            }
        }
        /// <summary>
        /// Die Anzahl der Rows, diese kann auch nachträglich geändert werden.
        /// 
        /// Es besteht beim Ändern allerdings eine Exception-Gefahr in dem Sinne, das nur div-Ganze Row größen möglich sind.
        /// </summary>
        public int Rows
        {
            get { return rows; }
            set
            {
                if (value < 1) throw new InvalidOperationException("Die Row Anzahl kann nicht negativ sein!");
                if (data.Length % value != 0) throw new InvalidOperationException("Die Row Anzahl passt nicht zu den internen Daten!");
                rows = value;
                // Example: 12 elements with Rows set to 3 give 4 columns.
                columns = data.Length / value;
            }
        }

        /// <summary>
        /// Matrix-Sicht-basierter Zugriff via [x,y]
        /// </summary>
        public T this[int row, int column]
        {
            get
            {
                var index = GetSingleDimensionalIndexFromCoordinates(row, column);
                return data[index];
            }
            set
            {
                var index = GetSingleDimensionalIndexFromCoordinates(row, column);
                data[index] = value;
            }
        }

        /// <summary>
        /// Gibt die Daten column-weise zurück als T[]
        /// </summary>
        public IEnumerable<T[]> GetColumns()
        {
            // Each column is gathered into a new array, so writing to a returned array does not
            // change the matrix. Columns and Rows are read on every pass, so a shape change while
            // enumerating affects the remaining output.
            for (var c = 0; c < Columns; c++)
            {
                var arr = new T[Rows];
                for (var r = 0; r < Rows; r++)
                {
                    arr[r] = data[c + r * Columns];
                }
                yield return arr;
            }
        }
        /// <summary>
        /// Gibt die Daten row-weise zurück als T[]
        /// </summary>
        public IEnumerable<T[]> GetRows()
        {
            for (var r = 0; r < Rows; r++)
            {
                // Each row is copied too, even though its elements are stored next to each other
                // in the data.
                var arr = new T[Columns];
                for (var c = 0; c < Columns; c++)
                {
                    arr[c] = data[c + r * Columns];
                }
                yield return arr;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return data.ToEnumerable().GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        private int GetSingleDimensionalIndexFromCoordinates(int row, int column)
        {
            if (row < 0) throw new ArgumentException("Row darf nicht negativ sein!", "row");
            if (column < 0) throw new ArgumentException("Column darf nicht negativ sein!", "column");
            if (row >= Rows) throw new IndexOutOfRangeException(String.Format("Die Matrix hat nur {0} Rows, Reihe {1} wurde angefordert!", Rows, row));
            if (column >= Columns) throw new IndexOutOfRangeException(String.Format("Die Matrix hat nur {0} Columns, Column {1} wurde angefordert!", Columns, column));
            // Because of the row and column checks above, this index is always smaller than Rows *
            // Columns, which equals data.Length.
            var index = row * Columns + column;
            if (index >= data.Length) throw new IndexOutOfRangeException("Der angeforderte index von {0}, {1} liegt ausserhalb der zugrundeliegenden Arrays!");
            return index;
        }
    }
}
