/*
 * Formats a double, float or decimal fraction as percent text, or as the fraction times 100 when
 * ReturnNumber is set, and parses such text back into a fraction of the binding's target type.
 * Formatting and parsing both use the culture argument, so the round trip holds within one
 * culture. DecimalPlaces, 2 unless set, fixes the digits after the separator in the text form.
 * Other input types give Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Talsara.Wpf.Converter.Base;

namespace Talsara.Wpf.Converter.MarkupIntegratedConverters
{
    public class PercentConverter : FromMarkupUsableConverter
    {

        public PercentConverter()
        {
            this.DecimalPlaces = 2;
        }


        public int DecimalPlaces { get; set; }

        public bool ReturnNumber { get; set; }


        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            // Empty text gives the int 0, not a value of the input's numeric type.
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return 0;
            }

            if (this.ReturnNumber)
            {
                // For 0.125 this returns 12.5, and the result keeps the input's numeric type.
                if (value is double v) { return v * 100; }
                if (value is float f) { return f * 100; }
                if (value is decimal i) { return i * 100; }
                return Binding.DoNothing;
            }

            // With DecimalPlaces 2 the format is {0:P2}; P multiplies by 100, so 0.125 gives 12.50
            // followed by the culture's percent sign and spacing.
            var df = "{0:P" + DecimalPlaces + "}";
            if (value is double) { return string.Format(culture, df, (double)value); }
            if (value is float) { return string.Format(culture, df, (float)value); }
            if (value is decimal) { return string.Format(culture, df, (decimal)value); }

            return Binding.DoNothing;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            if (string.IsNullOrWhiteSpace(value.ToString()))
            {
                return 0;
            }

            // Spaces and a trailing percent sign are stripped before parsing, so in de-DE "12,5 %"
            // becomes "12,5", parses as 12.5 and returns 0.125.
            var tmpStr = value.ToString().Replace(" ", "").TrimEnd('%');

            if (targetType == typeof(double))
            {
                if (double.TryParse(tmpStr, NumberStyles.Float, culture, out var vdouble))
                {
                    return vdouble / 100;
                }
                else
                {
                    return Binding.DoNothing;
                }
            }
            if (targetType == typeof(float))
            {
                if (float.TryParse(tmpStr, NumberStyles.Float, culture, out var vfloat))
                {
                    return vfloat / 100;
                }
                else
                {
                    return Binding.DoNothing;
                }
            }
            if (targetType == typeof(decimal))
            {
                if (decimal.TryParse(tmpStr, NumberStyles.Float, culture, out var vdecimal))
                {
                    return vdecimal / 100;
                }
                else
                {
                    return Binding.DoNothing;
                }
            }

            // Target types other than double, float or decimal are not parsed.
            return Binding.DoNothing;
        }
    }
}
