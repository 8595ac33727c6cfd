namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Validates the Datacontext on the given object. 
    /// </summary>
    public class IsNullObjectConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the object which is returned if the Value is not null.
        /// </summary>
        /// <value>The is not null result.</value>
        public object IsNotNullResult { get; set; }

        /// <summary>
        /// Gets or sets the object which is returned if the Value is null.
        /// </summary>
        /// <value>The is null result.</value>
        public object IsNullResult { get; set; }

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
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ReferenceEquals avoids any custom equality operator when testing for null.
            if (object.ReferenceEquals(value, null))
            {
                // Without configured results this returns true for null and false otherwise.
                return this.IsNullResult ?? true;
            }
            else
            {
                return this.IsNotNullResult ?? false;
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
        /// <exception cref="System.NotSupportedException">The IsNullConverter works only in one direction!</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("The IsNullConverter works only in one direction!");
        }
    }
}
