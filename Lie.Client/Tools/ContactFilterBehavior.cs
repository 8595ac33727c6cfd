/*
 * Filters contact items for a Telerik control by case-insensitive substring match on Name,
 * ignoring the text search path and mode arguments.
 */
namespace Lie.Client.Tools
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using VeldaZo;
  using Telerik.Windows.Controls;

  public sealed class ContactFilterBehavior : FilteringBehavior
  {
    public override IEnumerable<object> FindMatchingItems
    (
      string searchText,
      IList items,
      IEnumerable<object> escapedItems,
      string textSearchPath,
      TextSearchMode textSearchMode)
    {
      // Null items give an empty result, and blank search text returns every entry unfiltered.
      var entries = items?.Cast<LegalPersonPoco>();
      if ( entries == null )
        return new LegalPersonPoco[ 0 ];
      if ( string.IsNullOrWhiteSpace( searchText ) )
        return entries;
      string lowerSearchText = searchText.ToLowerInvariant();
      // Contacts with a null Name never match.
      return entries.Where( c => c.Name?.ToLowerInvariant().Contains( lowerSearchText ) ?? false ).ToArray();
    }
  }
}
