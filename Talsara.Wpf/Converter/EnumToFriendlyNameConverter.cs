namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Data;

    /// <summary>
    ///   Value converter that can be used for binding <see cref="Enum" /> values to text fields.
    /// </summary>
    /// <remarks>
    ///   The converter needs no instance but can be used statically, because of it is not nessecary to change the ResourceLanguage on RunTime.
    /// </remarks>
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToFriendlyNameConverter : IValueConverter
    {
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
            // Null shows as empty text instead of "null".
            if (value == null)
            {
                return string.Empty;
            }

            // A value whose ToString is not a field name, such as combined flags "A, B" or an
            // undefined number, finds no field and shows ToString.
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo != null)
            {
                EnumFriendlyNameAttribute[] attributes =
                   (EnumFriendlyNameAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumFriendlyNameAttribute), false);

                // Only the first attribute is used when several are applied.
                if (attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].FriendlyName))
                {
                    return attributes[0].FriendlyName;
                }
                else
                {
                    return value.ToString();
                }
            }

            return value.ToString();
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
            // One-way only; any two-way use throws.
            throw new Exception("Cant convert back");
        }

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The converted value
        /// </returns>
        public static string Convert(object value)
        {
            // A fresh instance is built on each call.
            return new EnumToFriendlyNameConverter().Convert(value, null, null, CultureInfo.CurrentCulture) as string;
        }
    }
}
