/*
 * Scales each side of a Thickness by its own multiplier, for one-way bindings. A plain double is
 * first turned into a Thickness with that value on all four sides. Every multiplier starts at -1,
 * so by default the converter negates a margin: a margin of 4 on each side becomes -4 on each
 * side.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    public class MarginCalculatorConverter : IValueConverter
    {
        public MarginCalculatorConverter()
        {
            // All four default to -1. Set a multiplier to 1 to keep that side unchanged, or to 0
            // to clear it.
            LeftMultiplier = -1;
            TopMultiplier = -1;
            RightMultiplier = -1;
            BottomMultiplier = -1;
        }

        public double BottomMultiplier { get; set; }

        public double LeftMultiplier { get; set; }

        public double RightMultiplier { get; set; }

        public double TopMultiplier { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness valueThickness;

            if (value is Thickness)
            {
                valueThickness = (Thickness)value;
            }
            else if (value is double)
            {
                valueThickness = new Thickness((double)value);
            }
            else
            {
                // Any other input, null included, yields a zero Thickness rather than an error.
                return default(Thickness);
            }

            // Example: Thickness(2,3,4,5) with LeftMultiplier 0.5 and the other multipliers left
            // at -1 gives (1,-3,-4,-5).
            return new Thickness(valueThickness.Left * LeftMultiplier, valueThickness.Top * TopMultiplier, valueThickness.Right * RightMultiplier, valueThickness.Bottom * BottomMultiplier);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
