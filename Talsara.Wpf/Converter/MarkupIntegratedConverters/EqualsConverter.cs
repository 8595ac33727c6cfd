namespace Talsara.Wpf.Converter.MarkupIntegratedConverters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Compares a value with the parameter, or two multi-binding values with each other, returning
    /// configurable results.
    /// </summary>
    public class EqualsConverter : Base.FromMarkupUsableConverter, IMultiValueConverter
    {
        /// <summary>
        /// Gets or sets the FalseResult.
        /// </summary>
        /// <value>
        /// The FalseResult.
        /// </value>
        public object FalseResult { get; set; }

        /// <summary>
        /// Gets or sets the TrueResult.
        /// </summary>
        /// <value>
        /// The TrueResult.
        /// </value>
        public object TrueResult { get; set; }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals is used, so a bound 5 and the XAML string "5" differ.
            if (Equals(value, parameter))
            {
                // When no result is set, a boxed boolean is returned.
                return this.TrueResult ?? true;
            }

            {
                return this.FalseResult ?? false;
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;

            // Exactly two values are required; the second takes the place of the parameter.
            if (values.Length != 2)
                return Binding.DoNothing;

            // The multi-binding's own ConverterParameter is ignored.
            return this.Convert(values[0], targetType, values[1], culture);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
