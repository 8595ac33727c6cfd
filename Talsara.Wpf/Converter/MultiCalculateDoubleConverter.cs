namespace Talsara.Wpf.Converter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    /// <summary>
    /// A multiple value converter to calculate multiple converter.
    /// </summary>
    public class MultiCalculateDoubleConverter : IMultiValueConverter, IValueConverter
    {
        /// <summary>
        /// Defines how to calulate from multiple values to one value.
        /// </summary>
        public enum Operator
        {
            /// <summary>
            /// Nothing, returns the original value.
            /// </summary>
            None,
            /// <summary>
            /// Adds
            /// </summary>
            Add,
            /// <summary>
            /// Subtracts
            /// </summary>
            Subtract,
            /// <summary>
            /// Divides
            /// </summary>
            Divide,
            /// <summary>
            /// Multiplicates
            /// </summary>
            Multiplicate,
            /// <summary>
            /// Minimum of all values
            /// </summary>
            MathMin,
            /// <summary>
            /// Maximum of all values
            /// </summary>
            MathMax,
            /// <summary>
            /// Calculates the average of all values
            /// </summary>
            MathAverage
        }
        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>
        /// The operation.
        /// </value>
        public Operator Operation { get; set; }

        #region Implementation of IMultiValueConverter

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
                var doubles = new List<double>();

                foreach (object value in values)
                {
                    if (value is double)
                    {
                        doubles.Add((double)value);
                    }
                    else
                    {
                        double temp;
                        // Strings are parsed with the current culture and unparsable values are
                        // skipped, so operands can shift position.
                        if (value != null && double.TryParse(value.ToString(), out temp))
                        {
                            doubles.Add(temp);
                        }
                    }
                }

                switch (Operation)
                {
                    case Operator.Add:
                        // An empty list gives a sum of 0.
                        return doubles.Sum();
                    case Operator.Subtract:
                        // The first value minus all the others: 10, 3 and 2 give 5.
                        return doubles.FirstOrDefault() - doubles.Skip(1).Sum();
                    case Operator.Multiplicate:
                        // An empty list gives 0, as for Add and Subtract.
                        return doubles.DefaultIfEmpty().Aggregate((product, value) => product * value);
                    case Operator.Divide:
                        // A zero divisor, the first value excepted, gives NaN. Example: 100, 5 and
                        // 2 give 10.
                        if (doubles.Skip(1).Any(v => Math.Abs(v) < Double.Epsilon))
                        {
                            return Double.NaN;
                        }

                        return doubles.DefaultIfEmpty().Aggregate((product, value) => product / value);
                    case Operator.MathMin:
                        // Min, Max and Average give 0 when no value could be parsed.
                        return doubles.DefaultIfEmpty().Min();
                    case Operator.MathMax:
                        return doubles.DefaultIfEmpty().Max();
                    case Operator.MathAverage:
                        return doubles.DefaultIfEmpty().Average();
                }
            }

            // None leaves the target unchanged.
            return Binding.DoNothing;
        }

        #endregion

        #region Implementation of IValueConverter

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
            // The value and the parameter become a two-element list, so a missing parameter turns
            // Subtract into the value minus 0.
            return this.Convert(new[] { value, parameter }, targetType, null, culture);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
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
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
