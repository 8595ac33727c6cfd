// Stand-in for Telerik UI for WPF's FilteringBehavior: the base of a RadAutoCompleteBox's filter, which finds the items
// matching typed text; Lie.Client's contact filter gives the matching.
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    public abstract class FilteringBehavior
    {
        /// <summary>
        /// The items, other than the escaped ones, whose text (at textSearchPath) matches the search text in the given mode.
        /// </summary>
        public abstract IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode);
    }
}
