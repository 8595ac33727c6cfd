/*
 * Passes values through to the view unchanged and turns null, empty or whitespace-only strings
 * coming back from the view into null.
 */
namespace Lie.Client.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    internal class EmptyStringToNullConverter : IValueConverter
    {
        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value is string) == false)
            {
                return value;
            }

            // A text box holding "   " therefore stores null in the source, while non-string
            // values pass back untouched.
            return string.IsNullOrWhiteSpace((string)value) ? null : value;
        }

        #endregion
    }
}
