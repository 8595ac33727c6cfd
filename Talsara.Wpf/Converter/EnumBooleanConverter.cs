/*
 * Maps an enum value to a bool that is true only when the value equals the enum member named by
 * the string parameter, and maps true back to that member. Several controls bound to the same
 * property, each with its own member name, can then each show and set one member.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    public class EnumBooleanConverter : IValueConverter
    {

        public virtual object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }

            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // The name is parsed against the value's own enum type; for a value of Red, parameter
            // "Red" gives true and "Blue" gives false.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            // Only true writes back, so a control that becomes unchecked leaves the source as it
            // is, and the control that turns true sets the new member.
            if (!(bool)value)
            {
                return Binding.DoNothing;
            }

            string parameterString = parameter as string;
            if (parameterString == null)
            {
                return DependencyProperty.UnsetValue;
            }

            return Enum.Parse(targetType, parameterString);
        }
    }
}
