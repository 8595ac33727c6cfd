namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Shortens text to MaxLength characters, ending it with "..." when it is cut.
    /// </summary>
    public class LimitStringLengthConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the max length.
        /// </summary>
        /// <value>
        /// The max length.
        /// </value>
        public int MaxLength { get; set; }

        /// <summary>
        /// Determines whether [trim text].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [trim text]; otherwise, <c>false</c>.
        /// </value>
        public bool TrimText { get; set; }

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
            string strValue = value as string;
            if (string.IsNullOrEmpty(strValue))
            {
                return value == null || value is string ? strValue : Binding.DoNothing;
            }

            if (this.TrimText)
            {
                // Only the platform's newline sequence is removed, so a lone "\n" stays on
                // Windows.
                strValue = strValue.Replace(Environment.NewLine, string.Empty);
            }

            // MaxLength at 0, the default, truncates every non-empty string to "...".
            if (strValue.Length <= this.MaxLength)
            {
                return strValue;
            }

            // The ellipsis counts toward the limit. MaxLength 10 with 15 characters gives 7
            // characters plus "..."; with a limit of 3 or less only "..." is left.
            return strValue.Substring(0, Math.Max(0, this.MaxLength - 3)) + "...";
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
