/*
 * Formats bound values with a composite format string taken from the converter parameter, either
 * one value or several from a MultiBinding, and parses edited text back to a double, nullable
 * double or uint. The single-value path and ConvertBack use CurrentCulture and ignore the culture
 * argument, while the multi-value path uses the culture argument. Text bound back to any other
 * target type is returned unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    [ValueConversion(typeof(string), typeof(string))]
    public class StringFormatConverter : IValueConverter, IMultiValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gives null, so the target shows nothing.
            if (value == null) { return null; }

            // For value 3.5 and parameter "{0:F2}" the result is 3.50 with CurrentCulture's
            // decimal separator.
            if (value is int) { return string.Format(CultureInfo.CurrentCulture, parameter.ToString(), (int)value); }
            if (value is double) { return string.Format(CultureInfo.CurrentCulture, parameter.ToString(), (double)value); }

            return string.Format(CultureInfo.CurrentCulture, parameter.ToString(), value);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue appears while any of the MultiBinding's sources is unresolved; returning
            // DoNothing keeps the previous text instead of formatting a placeholder.
            if (values.Any(obj => obj == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            if (parameter is string param)
            {
                // The array fills the format items in order, so "{0} x {1}" with values 2 and 3
                // gives 2 x 3.
                return string.Format(culture, param, values);
            }

            // Without a string parameter there is no format, and the result is empty text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                var tmp = value.ToString();

                if (targetType == typeof(double))
                {
                    // Parsing uses CurrentCulture, the same culture used for formatting.
                    if (double.TryParse(tmp, NumberStyles.Float, CultureInfo.CurrentCulture, out var vdouble))
                    {
                        return vdouble;
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                }
                if (targetType == typeof(double?))
                {

                    if (double.TryParse(tmp, NumberStyles.Float, CultureInfo.CurrentCulture, out var vdouble))
                    {
                        return vdouble;
                    }
                    else
                    {
                        // For a nullable double, text that does not parse, such as an emptied
                        // field, sets the source to null rather than leaving it unchanged.
                        return null;
                    }
                }
                if (targetType == typeof(uint))
                {
                    // A uint target gets a uint result; negative input does not parse.
                    if (uint.TryParse(tmp, NumberStyles.Float, CultureInfo.CurrentCulture, out var vint))
                    {
                        return vint;
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }

                }

                // Other target types receive the text as it was entered.
                return tmp;
            }
            // A null value leaves the source unchanged.
            return Binding.DoNothing;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Wird zur Zeit nicht benötigt");
        }

    }

}
