namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;

    /// <summary>
    /// Converts a color to a brush.
    /// </summary>
    public sealed class ColorToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Implements the IValueConverter to convert an Object to SolidColorBrush
        /// </summary>
        /// <param name="oValue">value to convert</param>
        /// <param name="oTargetType">target type convert to</param>
        /// <param name="oParameter">parameter to use while converting</param>
        /// <param name="oCultureInfo">culture of the current ui</param>
        /// <returns>converted value as a SolidColor Brush</returns>
        public object Convert(object oValue, Type oTargetType, object oParameter, CultureInfo oCultureInfo)
        {
            // Only Color values are handled; anything else, including a brush, yields null.
            if (oValue is Color)
            {
                var oColor = (Color)oValue;
                var oSolidColorBrush = new SolidColorBrush(oColor);
                // A frozen brush is read-only and can be shared across threads and reused by
                // rendering without change notifications.
                oSolidColorBrush.Freeze();
                return oSolidColorBrush;
            }

            return null;
        }

        /// <summary>
        /// Implements the IValueConverter to convert back a SolidColorBrush to a Color
        /// </summary>
        /// <param name="oValue">value to convert</param>
        /// <param name="oTargetType">target type convert to</param>
        /// <param name="oParameter">parameter to use while converting</param>
        /// <param name="oCultureInfo">culture of the current ui</param>
        /// <returns>value converted back</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object oValue, Type oTargetType, object oParameter, CultureInfo oCultureInfo)
        {
            // A null target maps back to a null source.
            if (oValue != null)
            {
                var oBrush = oValue as SolidColorBrush;
                if (oBrush != null)
                {
                    return oBrush.Color;
                }

                // Only SolidColorBrush has a single colour to give back; gradient and other
                // brushes are rejected.
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture,
                    "The value type '{0}' isn't supported by this converter", oValue.GetType()));
            }

            return null;
        }
    }
}
