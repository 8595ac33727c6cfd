// Stand-in for Telerik UI for WPF's FilteringBehavior: finds the items whose text (at the search path) matches typed text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls
{
    public class FilteringBehavior
    {
        /// <summary>
        /// The items, other than the escaped ones, whose text matches the search text in the given mode. An item's text is
        /// the value at textSearchPath (property names joined by dots), or the item itself when there is no path.
        /// </summary>
        public virtual IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath, TextSearchMode textSearchMode)
        {
            if (items == null)
            {
                return Enumerable.Empty<object>();
            }

            var escaped = new HashSet<object>(escapedItems ?? Enumerable.Empty<object>());
            var comparison = textSearchMode == TextSearchMode.StartsWithCaseSensitive || textSearchMode == TextSearchMode.ContainsCaseSensitive
                ? StringComparison.Ordinal
                : StringComparison.OrdinalIgnoreCase;
            var startsWith = textSearchMode == TextSearchMode.StartsWith || textSearchMode == TextSearchMode.StartsWithCaseSensitive;
            searchText = searchText ?? string.Empty;

            return items.Cast<object>()
                .Where(item => !escaped.Contains(item))
                .Where(item =>
                {
                    var text = GetText(item, textSearchPath);
                    if (text == null)
                    {
                        return false;
                    }
                    return startsWith ? text.StartsWith(searchText, comparison) : text.IndexOf(searchText, comparison) >= 0;
                })
                .ToList();
        }

        private static string GetText(object item, string textSearchPath)
        {
            var value = item;
            if (!string.IsNullOrEmpty(textSearchPath))
            {
                foreach (var name in textSearchPath.Split('.'))
                {
                    if (value == null)
                    {
                        break;
                    }
                    value = value.GetType().GetProperty(name)?.GetValue(value);
                }
            }
            return value?.ToString();
        }
    }
}
