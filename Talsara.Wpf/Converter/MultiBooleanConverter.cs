namespace Talsara.Wpf.Converter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Defines a conveterter to combine multiple boolen values with a logical operator.
    /// </summary>
    public class MultiBooleanConverter : IMultiValueConverter
    {
        /// <summary>
        /// Defines the possible multiple value converters.
        /// </summary>
        public enum LogicalOperator
        {
            /// <summary>
            /// No operator specified.
            /// </summary>
            None,

            /// <summary>
            /// The logical and operator.
            /// </summary>
            AND,

            /// <summary>
            /// The logical or operator.
            /// </summary>
            OR
        }

        /// <summary>
        /// Gets or sets a value indicating whether the result should be negated.
        /// </summary>
        /// <value>
        /// <c>true</c> if the result should be negated; otherwise, <c>false</c>.
        /// </value>
        public bool Negate { get; set; }

        /// <summary>
        /// Gets or sets the logical operator.
        /// </summary>
        /// <value>The logical operator.</value>
        public LogicalOperator Operator { get; set; }

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or empty input leaves the target unchanged.
            if (values != null && values.Length > 0)
            {
                bool result;

                var booleans = new List<bool>();

                // First cast the object values to bool because ragardless of whether we've multiple bindings or one the (values[0]) always contains the none null value.
                foreach (object value in values)
                {
                    if (value is bool)
                    {
                        booleans.Add((bool) value);
                    }
                    else if (value is Visibility)
                    {
                        // Visible counts as true; Hidden and Collapsed count as false.
                        booleans.Add((Visibility) value == Visibility.Visible);
                    }
                    else
                    {
                        bool temp;
                        // Values that cannot be read as bool, such as UnsetValue or null, are
                        // skipped instead of counting as false.
                        if (value is string && bool.TryParse(value.ToString(), out temp))
                        {
                            booleans.Add(temp);
                        }
                    }
                }

                if (this.Operator == LogicalOperator.AND)
                {
                    // With no usable values AND gives true and OR gives false, before negation.
                    result = booleans.Aggregate(true, (current, b) => current & b);
                }
                else
                {
                    if (this.Operator == LogicalOperator.OR)
                    {
                        result = booleans.Aggregate(false, (current, b) => current | b);
                    }
                    else
                    {
                        // None leaves the target unchanged.
                        return Binding.DoNothing;
                    }
                }

                if (this.Negate)
                {
                    result = !result;
                }

                // Only a Visibility target gets Visible or Collapsed; every other target gets a
                // boxed bool.
                if (targetType == typeof (Visibility))
                {
                    return (result) ? Visibility.Visible : Visibility.Collapsed;
                }

                return result;
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the data binding engine receives from the binding target.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // This converter is not to use with "TwoWay"-Bindings. 
            if (targetTypes != null)
            {
                // Every source gets the same target value back, unconverted.
                var resultArr = new object[targetTypes.Length];
                for (int count = 0; count < resultArr.Length; count++)
                {
                    resultArr[count] = value;
                }

                return resultArr;
            }

            return null;
        }
    }
}
