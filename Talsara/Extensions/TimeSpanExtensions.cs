using System;

namespace Talsara.Extensions
{
	public static class TimeSpanExtensions
	{
		public static string FormatFriendly(this TimeSpan span)
		{
			// Each format shows only two adjacent components and drops smaller ones; negative
			// spans take the first branch.
			if (span.TotalSeconds < 60) return String.Format(@"{0:%s} s", span);
			if (span.TotalMinutes < 60) return String.Format(@"{0:%m} min, {0:%s} s", span);
			if (span.TotalHours < 24) return String.Format(@"{0:%h} h, {0:%m} min", span);
			// The %d specifier shows whole days, so spans over a month give large day counts.
			return String.Format(@"{0:%d} d, {0:%h} h", span);
		}

		/// <summary>
		/// Dies ist eine Alternative TimeSpan-Formatierer. Sie gibt Digits (Zahlen) anstatt von Worten aus.
		/// </summary>
		/// <returns>The formatted TimeSpan.</returns>
		/// <param name="span">Span.</param>
		public static string FormatFriendlyDigits(this TimeSpan span)
		{
			if (span.TotalMinutes < 60)
				return span.ToString("mm\\:ss");

			if (span.TotalHours < 24)
				return span.ToString("g");

			// dd pads to at least two digits, so 100 days or more still prints all digits.
			return span.ToString("dd\\:hh\\:mm\\:ss");
		}
	}
}
