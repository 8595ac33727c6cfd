namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// This converter will calculate a double value.
    /// </summary>
    [Obsolete("Use CalculateConverter instead.")]
    public class CalculateDoubleValueConverter : FrameworkElement, IValueConverter
    {
        /// <summary>
        /// Defines how to calculate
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
            ADD,
            /// <summary>
            /// Subtracts
            /// </summary>
            SUB,
            /// <summary>
            /// Divides
            /// </summary>
            DIV,
            /// <summary>
            /// Multiplicates
            /// </summary>
            MUL,
            /// <summary>
            /// Minimum of both values
            /// </summary>
            MIN,
            /// <summary>
            /// Maximum of both values
            /// </summary>
            MAX,
            /// <summary>
            /// Calculates the average of two values
            /// </summary>
            AVR
        }
        /// <summary>
        /// Indentifies the <see cref="BindedParameter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BindedParameterProperty =
            DependencyProperty.Register("BindedParameter", typeof(double?), typeof(CalculateDoubleValueConverter), new UIPropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="CalculateDoubleValueConverter"/> class.
        /// </summary>
        public CalculateDoubleValueConverter()
        {
            // Double.MinValue makes the clamp at the end a no-op until a caller sets a real floor.
            this.MinValue = Double.MinValue;
        }

        /// <summary>
        /// Defines how to calculate
        /// </summary>
        public Operator Operation { get; set;}

        /// <summary>
        /// The Minimum Value which can be returned.
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// Defines if the parameter is the first parameter or the value from the source binding.
        /// </summary>
        public bool ParamIsFirst { get; set; }

        /// <summary>
        /// Gets or sets the binded parameter.
        /// </summary>
        /// <value>
        /// The binded parameter.
        /// </value>
        public double? BindedParameter
        {
            // Backed by a dependency property so the operand can itself be bound and change at run
            // time, unlike ConverterParameter.
            get { return (double?)GetValue(BindedParameterProperty); }
            set { SetValue(BindedParameterProperty, value); }
        }

        /// <summary>
        /// When set to <c>true</c> the whole numbers will be used for calculation. The result will also be floored and will also only be a whole number.
        /// </summary>
        public bool CalculateOnlyWithWholeNumbers { get; set; }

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
            double valueLocal = 0;

            // The NaN test parses with the binding culture but the value is then read with the
            // invariant culture, so a string such as "1,5" can pass the test and still parse
            // differently below.
            if (value != null && !double.IsNaN(System.Convert.ToDouble(value, culture)))
            {
                if (this.CalculateOnlyWithWholeNumbers)
                {
                    // Convert.ToInt32 rounds to the nearest even number, so 2.5 becomes 2 and 3.5
                    // becomes 4; it does not truncate.
                    valueLocal = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    valueLocal = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }

            // With no bound or static parameter the operand stays 0, so ADD and SUB return the
            // value unchanged and MUL returns 0.
            double parameterResult = 0;

            // We are using a dependency property for the parameter so we can implement stuff like a scaling-UI, without blowing up down the performance.

            if (this.BindedParameter != null)
            {
                // A bound parameter always wins over the ConverterParameter, even when both are
                // set.
                parameterResult = (double)this.BindedParameter;
            }
            else if (parameter != null && !double.IsNaN(System.Convert.ToDouble(parameter, culture)))
            {
                parameterResult = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }

            if (this.CalculateOnlyWithWholeNumbers)
            {
                // The parameter is truncated toward zero, unlike the value above, which is
                // rounded; 2.7 becomes 2 here.
                parameterResult = (int)parameterResult;
            }

            // ParamIsFirst only matters for SUB and DIV. Example: value 10, parameter 4, SUB gives
            // 6, or -6 when ParamIsFirst is set.
            double firstParam = ParamIsFirst ? parameterResult : valueLocal;
            double secondParam = ParamIsFirst ? valueLocal : parameterResult;

            double result = 0;
            // None, and any unlisted operator, leaves result at 0, which is then clamped by
            // MinValue.
            switch (Operation)
            {
                case Operator.ADD: result = firstParam + secondParam;
                    break;
                case Operator.SUB: result = firstParam - secondParam;
                    break;
                case Operator.MUL: result = firstParam * secondParam;
                    break;
                case Operator.DIV:
                    if (secondParam != 0)
                    {
                        result = firstParam / secondParam;
                    }
                    else
                    {
                        // Division by zero leaves the target untouched instead of producing
                        // infinity.
                        return Binding.DoNothing;
                    }
                    break;
                case Operator.MIN:
                    result = Math.Min(firstParam, secondParam); 
                    break;
                case Operator.MAX:
                    result = Math.Max(firstParam, secondParam);
                    break;
                case Operator.AVR:
                    result = (firstParam + secondParam) / 2;
                    break;
            }


            if (this.CalculateOnlyWithWholeNumbers)
            {
                // The clamp is applied before the int cast; a MinValue of 2.5 yields 2.
                return (int)Math.Max(result, this.MinValue);
            }
            return Math.Max(result, this.MinValue);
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
            double valueLocal = 0;

            // Mirrors Convert so that a round trip restores the source, but only ADD, SUB, MUL and
            // DIV are inverted; the others return 0.
            if (value != null && !double.IsNaN(System.Convert.ToDouble(value, culture)))
            {
                if (this.CalculateOnlyWithWholeNumbers)
                {
                    valueLocal = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                else
                {
                    valueLocal = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }

            double parameterResult = 0;

            if (this.BindedParameter != null)
            {
                parameterResult = this.BindedParameter.Value;
            }
            else if (parameter != null && !double.IsNaN(System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture)))
            {
                parameterResult = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            }

            if (this.CalculateOnlyWithWholeNumbers)
            {
                parameterResult = (int)parameterResult;
            }

            double firstParam = valueLocal;
            double secondParam = parameterResult;

            double result = 0;
            switch (Operation)
            {
                // Each case applies the inverse operation. With ParamIsFirst, SUB and DIV take the
                // parameter as the left operand of the inverse.
                case Operator.ADD: result = firstParam - secondParam;
                    break;
                case Operator.SUB: result = ParamIsFirst ? secondParam - firstParam : firstParam + secondParam;
                    break;
                case Operator.MUL:
                    // MUL is inverted by division, so a zero operand cannot be inverted and the
                    // source is left unchanged.
                    if (secondParam != 0)
                    {
                        result = firstParam / secondParam;
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                    break;
                case Operator.DIV:
                    if (!ParamIsFirst)
                    {
                        result = firstParam * secondParam;
                    }
                    else if (firstParam != 0)
                    {
                        result = secondParam / firstParam;
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                    break;
            }

            if (this.CalculateOnlyWithWholeNumbers)
            {
                // No MinValue clamp is applied on the way back.
                return (int)result;
            }
            return result;
        }
    }

}
