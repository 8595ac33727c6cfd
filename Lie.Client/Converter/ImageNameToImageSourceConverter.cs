/*
 * Builds a frozen bitmap from two bound values, an image name and an EpdDocument. The document's
 * container maps the name to a URI. When that lookup gives nothing, the converter uses the bundled
 * "image missing" resource instead.
 */
namespace Lie.Client.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    using Lie.Client.Domain;

    public class ImageNameToImageSourceConverter : IMultiValueConverter
    {
        #region Public Methods and Operators

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            // Returns null unless exactly two values are bound, in name-then-document order.
            if ((values == null) || (values.Length != 2))
            {
                return null;
            }

            string name = values[0] as string;
            EpdDocument document = values[1] as EpdDocument;

            // A blank name, a missing document or a missing container each yield null here and
            // lead to the placeholder image.
            string path = string.IsNullOrWhiteSpace(name) ? null : document?.DocumentContainer?[name];

            if (string.IsNullOrWhiteSpace(path))
            {
                path = "pack://application:,,,/Resources/Images/image_missing.png";
            }

            try
            {
                // A malformed path or a load error is caught below. It is written to the console
                // and the converter returns null.
                BitmapImage value = new BitmapImage(new Uri(path));

                if (value.CanFreeze)
                {
                    value.Freeze();
                }

                return value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
