/*
 * Fills a ListView that has a GridView, or a DataGrid, from a DataMatrix set as the MatrixSource
 * attached property. Each change copies the matrix rows into a new ObservableCollection as
 * ItemsSource and rebuilds all columns. Column i binds to index i of each row, so rows must offer
 * an integer indexer. Setting null leaves the previous items and columns in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Talsara.Wpf.DataStructures;

namespace Talsara.Wpf.Tools
{
    public class ListViewHelper
    {
        /// <summary>
        /// The callback runs only when the value changes, so assigning the same DataMatrix again
        /// does not rebuild the columns.
        /// </summary>
        public static readonly DependencyProperty MatrixSourceProperty = DependencyProperty.RegisterAttached("MatrixSource", typeof(DataMatrix), typeof(ListViewHelper), new FrameworkPropertyMetadata(null, OnMatrixSourceChanged));

        public static DataMatrix GetMatrixSource(DependencyObject d)
        {
            return (DataMatrix)d.GetValue(MatrixSourceProperty);
        }

        public static void SetMatrixSource(DependencyObject d, DataMatrix value)
        {
            d.SetValue(MatrixSourceProperty, value);
        }

        private static void OnMatrixSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView)
            {
                var lv = d as ListView;
                var matrix = e.NewValue as DataMatrix;
                if (matrix == null) return;


                // The rows are copied, so adding or removing rows in matrix.Rows later does not
                // reach the control until a new matrix is set.
                lv.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<object>(matrix.Rows);


                var view = lv.View as GridView;
                // ItemsSource has already been set even when the View is not a GridView; in that
                // case only the columns stay untouched.
                if (view == null) return;
                
                // Create column headers
                var index = 0;
                view.Columns.Clear();
                foreach (var column in matrix.Columns)
                {
                    // Column 2 with BindingPath "Value" binds to "[2].Value", and without a path
                    // to "[2]"; index follows the order of matrix.Columns.
                    var binding = (null != column.BindingPath)
                                   ? string.Format("[{0}].{1}", index, column.BindingPath)
                                   : string.Format("[{0}]", index);
                    view.Columns.Add(new GridViewColumn() { Header = column.Name, DisplayMemberBinding = new Binding(binding) });
                    index++;
                }

            }
            else if (d is DataGrid)
            {
                var list = d as DataGrid;
                var matrix = e.NewValue as DataMatrix;
                if (matrix == null) return;


                list.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<object>(matrix.Rows);

                

                // Create column headers
                var index = 0;
                list.Columns.Clear();
                foreach (var column in matrix.Columns)
                {
                    var binding = (null != column.BindingPath)
                                   ? string.Format("[{0}].{1}", index, column.BindingPath)
                                   : string.Format("[{0}]", index);
                    // Read-only columns bind one-way and refuse editing; the others bind two-way,
                    // so edits in the grid are written back into the row.
                    list.Columns.Add(new DataGridTextColumn() { Header = column.Name, Binding = new Binding(binding) { Mode = column.ReadOnly ? BindingMode.OneWay : BindingMode.TwoWay }, IsReadOnly = column.ReadOnly });
                    index++;
                }
            }
        }
    }
}
