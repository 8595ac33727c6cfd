namespace Talsara.Wpf.Converter.MarkupIntegratedConverters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Maps a boolean to a Visibility, with the true and false outcomes overridable; unset
    /// properties fall back to Visible for true and Collapsed for false.
    /// </summary>
    public sealed class BoolVisibilityConverter : Base.FromMarkupUsableConverter
    {
        /// <summary>
        /// Gets or sets the VisibilityForFalse.
        /// </summary>
        /// <value>
        /// The VisibilityForFalse.
        /// </value>
        public Visibility? VisibilityForFalse { get; set; }

        /// <summary>
        /// Gets or sets the VisibilityForTrue.
        /// </summary>
        /// <value>
        /// The VisibilityForTrue.
        /// </value>
        public Visibility? VisibilityForTrue { get; set; }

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
            // A null source leaves the target unchanged rather than picking a visibility; any
            // non-null value that is not a bool throws on the cast below.
            if (value == null)
                return Binding.DoNothing;

            if ((bool)value)
            {
                var v = this.VisibilityForTrue;
                // Visible is the default only when VisibilityForTrue was never set.
                return v.HasValue ? v.GetValueOrDefault() : Visibility.Visible;
            }

            {
                var v = this.VisibilityForFalse;
                // Collapsed is the default only when VisibilityForFalse was never set, so the
                // element gives up its layout space.
                return v.HasValue ? v.GetValueOrDefault() : Visibility.Collapsed;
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
            // One-way only; a two-way binding will throw here.
            throw new NotSupportedException();
        }
    }
}
