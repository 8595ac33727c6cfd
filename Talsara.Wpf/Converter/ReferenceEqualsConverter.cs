/*
 * Returns TrueResult when every bound value is the same object as the first and FalseResult
 * otherwise. The single-value form compares the value with the converter parameter by routing both
 * through the multi-value form. Converting back is not supported.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    public class ReferenceEqualsConverter : IValueConverter, IMultiValueConverter
    {
        private const string EXCEPTION_TEXT = "Der ReferenceEqualsConverter aus einem Boolean keine Werte erzeugen!";

        #region Public Properties

        public object TrueResult { get; set; }

        public object FalseResult { get; set; }

        #endregion

        #region IValueConverter Member

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException(EXCEPTION_TEXT);
        }

        #endregion

        #region IMultiValueConverter Member

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;

            // With zero or one value there is nothing that could differ, so the result is
            // TrueResult.
            if (values.Length < 2)
                return this.TrueResult;

            var first = values[0];
            // == on object compares references, so two separately boxed equal numbers, or equal
            // strings that are distinct instances, count as different.
            if (values.Skip(1).All(v => v == first))
                return this.TrueResult;

            return this.FalseResult;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException(EXCEPTION_TEXT);
        }

        #endregion

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value and parameter become a two-element array; targetType is passed as null,
            // which the multi-value form does not read.
            return Convert(new[] { value, parameter }, null, null, culture);
        }

        private void ThrowNotSupportedException()
        {
            throw new NotSupportedException();
        }
    }
}
