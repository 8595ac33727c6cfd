namespace Talsara.Wpf.Converter
{
    using System;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Converts a string into a <see cref="System.Windows.Media.ImageSource"/>
    /// </summary>
    public class ImageSourceConverter : IValueConverter
    {
        /// It is heavy to New it. So we keep the converter static.
        private static readonly System.Windows.Media.ImageSourceConverter _imageSourceConverter = new System.Windows.Media.ImageSourceConverter();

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
            var imagePath = value as string;
            if (string.IsNullOrEmpty(imagePath))
            {
                return Binding.DoNothing;
            }
            else
            {
                System.Windows.Media.ImageSource imageSource = null;
                // Possible https urls will through an exception in this mehtod

                if (_imageSourceConverter != null)
                {
                    try
                    {
                        // Web addresses are skipped so no download starts during binding; they
                        // yield DoNothing.
                        if (!imagePath.StartsWith("http"))
                        {
                            imageSource = _imageSourceConverter.ConvertFromString(imagePath) as System.Windows.Media.ImageSource;
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // Only NullReferenceException is caught; a bad path or format still
                        // throws.
                        return Binding.DoNothing;
                    }
                }
                else
                {
                    // This branch never runs, because the static converter is always assigned.
                    imageSource = new System.Windows.Media.ImageSourceConverter().ConvertFromString(imagePath) as System.Windows.Media.ImageSource;
                }

                if (imageSource != null)
                {
                    return imageSource;
                }
                else
                {
                    return Binding.DoNothing;
                }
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
