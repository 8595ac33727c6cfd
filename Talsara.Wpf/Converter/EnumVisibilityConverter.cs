/*
 * Turns the base class's enum-equals-member bool into a Visibility: Visible on a match and
 * Collapsed otherwise, unless TrueVisibility or FalseVisibility overrides them.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    public class EnumVisibilityConverter : EnumBooleanConverter
    {
        public Visibility? TrueVisibility { get; set; }

        public Visibility? FalseVisibility { get; set; }

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object tmp = base.Convert(value, targetType, parameter, culture);

            // The base returns UnsetValue, not a bool, when the value or parameter is null or the
            // value is not a defined member; the target is then left unchanged.
            if (!(tmp is bool)) { return Binding.DoNothing; }
            bool bValue = (bool)tmp;

            return bValue
                ? this.TrueVisibility ?? Visibility.Visible
                : this.FalseVisibility ?? Visibility.Collapsed;
        }
    }
}
