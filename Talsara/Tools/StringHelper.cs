/*
 * Returns null for a null array; otherwise passes the strings, separator and true to the
 * JoinWithNoWhiteSpace extension.
 */
using Talsara.Extensions;


namespace Talsara.Tools
{
	public static class StringHelper
	{
		#region Methods

		public static string JoinWithNoWhiteSpace(string separator, params string[] strings)
		{
			if (strings == null)
			{
				return null;
			}

			return strings.JoinWithNoWhiteSpace(separator, true);
		}
		#endregion
	}
}
