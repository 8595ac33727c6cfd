/*
 * Turns a byte count into readable text made of a number and a unit from B to TB. Both long
 * extensions cast to the FileSize struct, whose IFormattable.ToString sends an empty format or an
 * integer format to the precision-based ToString and hands any other format to the raw ulong
 * value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Talsara.Extensions
{
	public static class LongExtensions
	{
		public static string ToFileSize(this long size, string format = null, IFormatProvider provider = null)
		{
			return ((FileSize)size).ToString(format, provider);
		}

		public static string ToFileSize(this long size, int precision)
		{
			return ((FileSize)size).ToString(precision);
		}

		public struct FileSize : IFormattable
		{
			private const int DEFAULT_PRECISION = 2;

			// "Magic Indizes" und kein Dictionary, da das binär nicht nach große sortiert.
			private static readonly IList<string> _units = new List<string> { "B", "KB", "MB", "GB", "TB" };

			public FileSize(ulong value)
			{
				this.value = value;
			}

			public string ToString(string format, IFormatProvider formatProvider)
			{
				if (String.IsNullOrEmpty(format))
					return ToString(DEFAULT_PRECISION);

				int i;
				if (int.TryParse(format, out i))
					return ToString(i);

				return value.ToString(format, formatProvider);
			}

			private readonly ulong value;

			public static explicit operator FileSize(ulong value)
			{
				return new FileSize(value);
			}

			public static explicit operator FileSize(long value)
			{
				return new FileSize((ulong)value);
			}

			public override string ToString()
			{
				return ToString(null, null);
			}

			public string ToString(string format)
			{
				return ToString(format, null);
			}

			public string ToString(int precision)
			{
				// The unit index is the floor of the base-1024 logarithm, capped at the last unit;
				// e.g. 1536 gives index 1 and 1.5, shown as 1.50 KB at the default precision,
				// while 0 gives 0 B.
				double unitIndex = Math.Floor((value > 0 ? Math.Log(value) : 0) / Math.Log(1024));
				unitIndex = Math.Min(unitIndex, _units.Count - 1);
				double dblValue = value / Math.Pow(1024, unitIndex);
				// Plain bytes are written with no decimals (F0), while every larger unit uses F
				// plus the requested precision.
				return dblValue.ToString((Math.Abs(unitIndex - 0d) > Double.Epsilon) ? "F" + precision.ToString(CultureInfo.InvariantCulture) : "F0") + " " + _units[(int)unitIndex];
			}
		}
	}
}
