/*
 * WPF control that shows an LcaTableWrapper in a templated DataGrid and rebuilds the grid's
 * trailing columns from the Columns array of binding paths. A Columns change that comes before the
 * template supplies the grid is parked in waitingColumns and applied in OnApplyTemplate. The first
 * three grid columns are kept, and every later column is replaced by one two-way text column per
 * path.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lie.Client.Domain;

namespace Lie.Client.Controls
{
    [TemplatePart(Name = DATA_GRID_TEMPLATE_PART, Type = typeof(DataGrid))]
    public class LcaSubTableControl : Control
    {
        
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(string[]),
            typeof(LcaSubTableControl), new PropertyMetadata(null, OnColumnsChanged));

        private const string DATA_GRID_TEMPLATE_PART = "PART_DataGrid";

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(LcaSubTableControl), new PropertyMetadata(false));

        public static readonly DependencyProperty TableProperty = DependencyProperty.Register("Table",
            typeof(LcaTableWrapper), typeof(LcaSubTableControl), new PropertyMetadata(null));

        private DataGrid datagrid;
        /// <summary>
        /// Holds paths that were set while no DataGrid part existed; it is cleared once they are
        /// consumed.
        /// </summary>
        private string[] waitingColumns;

        public string[] Columns
        {
            get { return (string[]) GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool) GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public LcaTableWrapper Table
        {
            get { return (LcaTableWrapper) GetValue(TableProperty); }
            set { SetValue(TableProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the part is missing or not a DataGrid, datagrid stays null and later column
            // changes keep waiting.
            datagrid = GetTemplateChild(DATA_GRID_TEMPLATE_PART) as DataGrid;
            // Called without an argument so that any paths parked before the template are applied
            // now.
            AdaptToColumns();
        }

        private static void OnColumnsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            var control = dependencyObject as LcaSubTableControl;
            if (control == null) return;
            control.AdaptToColumns((string[])args.NewValue);
        }

        private void AdaptToColumns(string[] columnPathes = null)
        {
            if (datagrid == null)
            {
                waitingColumns = columnPathes;
                return;
            }

            // A fresh argument takes precedence over parked paths; setting Columns to null after
            // the grid exists returns early and leaves the current columns in place.
            var columnPathesToAdapt = columnPathes ?? waitingColumns;
            waitingColumns = null;

            if (columnPathesToAdapt == null) return;

            // Columns after index 2 are removed; ToArray snapshots them so the collection isn't
            // modified while enumerated.
            foreach (var column in datagrid.Columns.Skip(3).ToArray())
            {
                datagrid.Columns.Remove(column);
            }

            foreach (var columnPath in columnPathesToAdapt)
            {
                var header = columnPath;
                // Digit pairs get a slash, without overlap: "Q12" becomes "Q1/2" and "1234"
                // becomes "1/23/4".
                header = Regex.Replace(header, @"(\d)(\d)", "$1/$2");
                // Only the header is reformatted; the binding uses the original path.
                datagrid.Columns.Add(new DataGridTextColumn()
                {
                    Header = header,
                    Binding = new Binding(columnPath)
                    {
                        Mode = BindingMode.TwoWay
                    }
                });
            }
        }
    }
}
