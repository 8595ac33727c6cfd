/*
 * Sorts a ListView when one of its column headers is clicked. OrderListView works out the
 * direction from the previous click and asks GetSortString for the property to sort by. It then
 * hands both to Sort, which replaces the sort on the default collection view of the ItemsSource.
 * The sort key comes from the GridViewColumnOrderPropertyName attached property if it is set,
 * otherwise from the path of the column's DisplayMemberBinding. The last clicked header and
 * direction are kept in static fields that every ListView calling OrderListView shares.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Talsara.Wpf.Tools
{
    /// <summary>
    ///     Makros für das Sortieren von Spalten in einer ListView-Control.
    /// </summary>
    public class GridViewHelperMetaData
    {
        public static string GetGridViewColumnOrderPropertyName(DependencyObject element)
        {
            return (string)element.GetValue(GridViewColumnOrderPropertyNameProperty);
        }

        public static void SetGridViewColumnOrderPropertyName(DependencyObject element, String value)
        {
            element.SetValue(GridViewColumnOrderPropertyNameProperty, value);
        }

        /// <summary>
        /// Set on a GridViewColumn to name the property the column sorts by. It takes precedence
        /// over the DisplayMemberBinding path, so it also works for columns that use a CellTemplate
        /// and have no such binding.
        /// </summary>
        public static readonly DependencyProperty GridViewColumnOrderPropertyNameProperty =
            DependencyProperty.RegisterAttached("GridViewColumnOrderPropertyName", typeof(string), typeof(GridViewHelperMetaData),
                                                new PropertyMetadata(null));
    }

    public static class GridViewHelper
    {
        #region Fields

        /// <summary>
        /// Header and direction of the previous sort. They are static and shared by all ListViews,
        /// so a click in another list makes the next click here start at ascending again.
        /// </summary>
        private static GridViewColumnHeader _lastHeaderClicked;
        private static ListSortDirection _lastDirection = ListSortDirection.Ascending;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Returns the attached order name if set, otherwise the DisplayMemberBinding path,
        /// otherwise null (for example a templated column without a binding), which OrderListView
        /// treats as nothing to sort. A binding with an empty path throws
        /// ValueUnavailableException.
        /// </summary>
        public static string GetSortString(GridViewColumn gridViewColumn)
        {
            if (gridViewColumn == null)
            {
                throw new ArgumentNullException("gridViewColumn", "gridViewColumn is null.");
            }

            string sortValue = null;
            // Order glückt meist mit ColumnOrderName
            var valueData = gridViewColumn.GetValue(GridViewHelperMetaData.GridViewColumnOrderPropertyNameProperty);
            if (null != valueData)
            {
                sortValue = (string)valueData;
            }
            if (sortValue == null)
            {
                // Order ist Binding von Spalte
                var columnBinding = gridViewColumn.DisplayMemberBinding as Binding;
                if (columnBinding != null)
                {
                    sortValue = columnBinding.Path.Path;
                    if (string.IsNullOrEmpty(sortValue))
                    {
                        throw new ValueUnavailableException(
                            string.Format("The GridViewColumn '{0}' Binding has no Path property!",
                                          gridViewColumn.Header as string));
                    }
                }
            }

            return sortValue;
        }

        public static void OrderListView(ListView lv, GridViewColumnHeader headerClicked)
        {
            if (lv == null)
            {
                throw new ArgumentNullException("lv", "No ListView given.");
            }

            // Kontrolle ob die Header-Spalte geklickt wurde
            if (headerClicked == null || headerClicked.Role == GridViewColumnHeaderRole.Padding)
            {
                // Clicks on the padding header (the filler area right of the last column) and
                // calls without a header change neither the sort nor the stored state.
                return; // Es gibt nichts zu sortiere, none Spalte
            }


            // Clicking the same header as last time flips the direction, and any other header
            // starts ascending; the static Equals compares the headers by reference here. Example:
            // A gives ascending, A again gives descending, A a third time gives ascending, then B
            // gives ascending.
            var direction = !(Equals(headerClicked, _lastHeaderClicked))
                          ? ListSortDirection.Ascending
                          : (_lastDirection == ListSortDirection.Ascending)
                              ? ListSortDirection.Descending
                              : ListSortDirection.Ascending;

           var sortBy = GetSortString(headerClicked.Column);

            if (!string.IsNullOrEmpty(sortBy))
                Sort(lv, sortBy, direction);

            // Stored even when no sort key was found, so the next click on the same header still
            // toggles.
            _lastHeaderClicked = headerClicked;
            _lastDirection = direction;
        }

        public static void Sort(ListView lv, string sortBy, ListSortDirection direction)
        {
            if (lv == null)
            {
                throw new ArgumentNullException("lv", "lv is null.");
            }


            // Null when ItemsSource is null, in which case nothing is sorted.
            var dataView = CollectionViewSource.GetDefaultView(lv.ItemsSource);
            if (dataView == null) return;

            // Clearing first makes the clicked column replace an earlier sort rather than add to
            // it.
            dataView.SortDescriptions.Clear();
            var sortDescription = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sortDescription);
            dataView.Refresh();
        }

        #endregion Methods
    }
}
