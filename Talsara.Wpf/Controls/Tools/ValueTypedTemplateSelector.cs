/*
 * Picks a DataTemplate for a bound item from the item's ValueType. It does this as a value
 * converter, not as a DataTemplateSelector, so it sits in a one-way binding whose result is a
 * template. Each template comes from a settable property, and any property left unset yields null.
 */
using Talsara.Wpf.Tools;
using System;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Controls.Tools
{
    public class ValueTypedTemplateSelector : IValueConverter
    {
        public DataTemplate DefaultTemplate
        {
            get;
            set;
        }

        public DataTemplate LocalizedTemplate
        {
            get;
            set;
        }

        public DataTemplate WeightTemplate
        {
            get;
            set;
        }

        public DataTemplate LengthTemplate
        {
            get;
            set;
        }

        public DataTemplate CurrencyTemplate
        {
            get;
            set;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var type = value as IValueTyped;
            // A null value, or one that does not implement IValueTyped, gets DefaultTemplate.
            if (type == null)
            {
                return DefaultTemplate;
            }
            switch (type.ValueType)
            {
                case ValueType.Localized:
                    return this.LocalizedTemplate;
                case ValueType.Weight:
                    return this.WeightTemplate;
                case ValueType.Length:
                    return this.LengthTemplate;
                case ValueType.Currency:
                    return this.CurrencyTemplate;
                // Any ValueType member not listed above also falls back to DefaultTemplate.
                default:
                    return DefaultTemplate;
            }
        }

        /// <summary>
        /// Only one-way use is supported; a template cannot be turned back into a value.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
