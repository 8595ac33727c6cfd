/*
 * Picks a DataTemplate for a ValueType enum value in a one-way binding. Double, String and Range
 * each map to their own template property, and every other value falls back to DefaultTemplate.
 */
using System;
using System.Globalization;
using VeldaZo.Enums;
using Lie.Client.Domain;
using Lie.Client.Domain.Base;
using System.Windows;
using System.Windows.Data;
using ValueType = VeldaZo.Enums.ValueType;
 
namespace Lie.Client.Converter
{
    public class LcaPcrValueTypeTemplateSelectorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a ValueType, null included, returns Binding.DoNothing, so the
            // target keeps its current value.
            if (!(value is ValueType))
                return Binding.DoNothing;

            switch ((ValueType)value)
            {
                case ValueType.Double:

                    return DoubleValueTemplate; 
                case ValueType.String:
                    return StringValueTemplate;
                case ValueType.Range:
                    return RangeTemplate;
                // A template property left unassigned makes its case return null.
                default:
                    return DefaultTemplate;
            }
        }

        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the forward conversion is supported, so the binding must not write back.
            throw new NotSupportedException();
        }


        public DataTemplate DefaultTemplate { get; set; }

        public DataTemplate DoubleValueTemplate { get; set; }

        public DataTemplate RangeTemplate { get; set; }

        public DataTemplate StringValueTemplate { get; set; }
    }
}
