/*
 * Binds an enum property to a radio button or check box: the control shows checked when the value
 * equals the binding parameter.
 */
namespace Lie.Client.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class EnumToBooleanConverter : IValueConverter
    {
        #region Public Methods and Operators

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking, or any value other than true, leaves the source unchanged, so only the
            // control that becomes checked writes its parameter back.
            if (value.Equals(true) == false)
            {
                return Binding.DoNothing;
            }

            return parameter;
        }

        #endregion
    }
}
