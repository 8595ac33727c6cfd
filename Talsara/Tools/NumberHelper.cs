using System.Globalization;

using JetBrains.Annotations;

namespace Talsara.Tools
{
	[PublicAPI]
	public class NumberHelper
	{
		#region Methods

		/// <summary>
		/// Versucht eine Zahl aus einem uniformen Objekt zu erzeugen, gültige Typen sind string, int, double, decimal, float
		/// </summary>
		/// <param name="obj">Eine Zahl in einem der gültigen Typen</param>
		/// <returns>Eine Double-Zahl oder null</returns>
		public static double? TryGetNumber(object obj)
		{
			if (obj == null)
			{
				return null;
			}

			if (obj is double)
			{
				return (double)obj;
			}

			if (obj is int)
			{
				return (int)obj;
			}

			if (obj is string && double.TryParse((string)obj, NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
			{
				return d;
			}

			if (obj is decimal)
			{
				return (double)(decimal)obj;
			}

			if (obj is float)
			{
				return (float)obj;
			}

			return null;
		}
		#endregion
	}
}
