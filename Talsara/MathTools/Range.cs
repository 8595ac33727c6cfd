/*
 * Holds a pair of doubles and converts it to and from invariant-culture text, so a value written
 * by ToString reads back through Parse unchanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Talsara.TypeConverters;

namespace Talsara.MathTools
{
    /// <summary>
    /// A closed interval of numbers; its text form is "minimum;maximum" in invariant culture.
    /// </summary>
    [TypeConverter(typeof(RangeTypeConverter))]
    public struct Range
    {
        public Range(double minimum, double maximum)
            : this()
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public static Range Parse(string text)
        {
            var parts = text.Split(';');
            // Exactly one ';' is required: "1.5;3" gives Minimum 1.5 and Maximum 3, while "1;2;3"
            // or "4" throws.
            if (parts.Length != 2) throw new FormatException(string.Format("'{0}' is not a range of the form minimum;maximum", text));
            return new Range(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            // The R format keeps every digit needed to parse back the same double.
            return string.Format(CultureInfo.InvariantCulture, "{0:R};{1:R}", Minimum, Maximum);
        }
    }
}
