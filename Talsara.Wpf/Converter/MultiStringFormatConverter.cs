/*
 * Formats a string with the first bound value as the composite format and the remaining values as
 * its arguments, using the binding culture. Example: values {"{0} of {1}", 3, 10} yield "3 of 10".
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    public class MultiStringFormatConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return null;
            }

            // An empty array, or a first value that is not a string, yields null.
            if (!values.Any())
            {
                return null;
            }
 
            string format = values[0] as string;
            if (format == null)
            {
                return null;
            }

            // A lone format string is returned as is, without passing through string.Format, so
            // any braces in it stay literal.
            if (values.Count() <= 1)
            {
                return format;
            }

            // Shifts the arguments down by one so that {0} refers to the second bound value.
            var newValues = new object[values.Length - 1];
            for (var i = 1; i < values.Length; i++)
            {
                newValues[i - 1] = values[i];
            }

            return string.Format(culture, format, newValues);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
