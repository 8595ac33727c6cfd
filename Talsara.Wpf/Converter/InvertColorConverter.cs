using Talsara.Wpf.Extensions;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Talsara.Wpf.Converter
{
    /// <summary>
    /// Returns a new object of the same kind with every colour inverted. The input brush is never
    /// changed.
    /// </summary>
    public class InvertColorConverter : IValueConverter
    {
        #region IValueConverter Member

        /// <summary>
        /// Konvertiert dein Color, SolidColorBrush oder LinearGradientBrush
        /// und gibt jeweils einen Typ derselben Klasse, jedoch mit
        /// invertierte Farben zurück.
        /// </summary>
        /// <param name="value">Color, SolidColorBrush, LinearGradientBrush</param>
        /// <param name="targetType">null</param>
        /// <param name="parameter">null</param>
        /// <param name="culture">null</param>
        /// <returns>Color, SolidColorBrush, LinearGradientBrush mit inv. Farben</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Color color)
                return color.Invert();

            if (value is SolidColorBrush brush)
                return new SolidColorBrush(brush.Color.Invert());

            // Only the stop colours and offsets are carried over. Other brush settings, such as
            // the start and end points or the opacity, fall back to their defaults.
            if (value is GradientBrush gradientBrush)
            {
                var stops = gradientBrush.GradientStops.Select(g => new GradientStop(g.Color.Invert(), g.Offset));
                if (gradientBrush is LinearGradientBrush)
                    return new LinearGradientBrush(new GradientStopCollection(stops));
                // Any other GradientBrush subtype goes on to DoNothing.
                if (gradientBrush is RadialGradientBrush)
                    return new RadialGradientBrush(new GradientStopCollection(stops));
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Intern Convert verwenden.
        /// </summary>
        /// <param name="value">Color, SolidColorBrush, LinearGradientBrush</param>
        /// <param name="targetType">null</param>
        /// <param name="parameter">null</param>
        /// <param name="culture">null</param>
        /// <returns>Color, SolidColorBrush, LinearGradientBrush mit inv. Farben</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Inverting is its own reverse, so ConvertBack can reuse Convert.
            return Convert(value, targetType, parameter, culture);
        }

        #endregion
    }
}
