/*
 * Joins strings, dropping null or whitespace-only entries, and writes the separator only between
 * kept entries, never after the last one; a null input returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Talsara.Extensions
{
	public static class StringEnumerableExtensions
	{
		public static string JoinWithNoWhiteSpace(this IEnumerable<string> strings, string separator = null, bool autoTrim = true)
		{
			if (strings == null) return null;
			string[] arrStrings = strings.ToArray();
			var stringBuilder = new StringBuilder();
			int intCount = 0;
			foreach (string str in arrStrings)
			{
				// intCount already includes the current entry, so Skip(intCount) inspects only the
				// entries after it.
				intCount++;
				if (String.IsNullOrWhiteSpace(str)) continue;
				// Append String:
				stringBuilder.Append(str);
				// Append separator:
				if (separator != null && arrStrings.Skip(intCount).Any(s => !String.IsNullOrWhiteSpace(s)))
					stringBuilder.Append(separator);
			}
			string strConcatenatedString = stringBuilder.ToString();
			return autoTrim ? strConcatenatedString.Trim() : strConcatenatedString;
		}
	}
}
