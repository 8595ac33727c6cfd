using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Talsara.Wpf.Converter.Base
{
    /// <summary>
    /// Converter that can be written inline as a markup extension, e.g.
    /// Converter={conv:BoolVisibilityConverter}, without a resource.
    /// </summary>
    public abstract class FromMarkupUsableConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
