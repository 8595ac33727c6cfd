using System;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xaml;

namespace Talsara.Wpf.Converter
{
    /// <summary>
    /// Compares a passed string against a list of comparable strings.
    /// </summary>
    public class CompareStringToObjectConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the object that should be returned on equality.
        /// </summary>
        /// <value>
        /// The object that should be returned on equality.
        /// </value>
        public object Equality { get; set; }

        /// <summary>
        /// Gets or sets the object that should be returned on missing equality.
        /// </summary>
        /// <value>
        /// The object that should be returned on missing equality.
        /// </value>
        public object Inequality { get; set; }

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
            // Outside a running application, or while a designer is hosting the window, the
            // equality result is always shown.
            if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return this.Equality;
            }
            var strValue = string.Empty;
            var strParameter = string.Empty;

            if (value != null)
            {
                // The value is compared through ToString, so an enum or number matches its textual
                // form.
                strValue = value.ToString();
            }

            if (parameter != null)
            {
                strParameter = parameter.ToString();
            }

            // The parameter is a list separated by semicolons, commas or pipes, with empty entries
            // dropped. "A;B|C" matches A, B or C ignoring case, but spaces are kept, so "A, B"
            // does not match "B".
            string[] parameters = strParameter.Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

            // An empty parameter gives no candidates, so the result is always Inequality.
            return parameters.Any(strParameter1 => string.Equals(strValue, strParameter1, StringComparison.OrdinalIgnoreCase))
                ? this.Equality
                : this.Inequality;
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
            throw new NotSupportedException();
        }
    }
}
