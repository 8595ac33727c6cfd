/*
 * Tests a bound number against a condition chosen by Mode and returns TrueResult or FalseResult.
 * Convert reads both the value and the converter parameter as nullable doubles through
 * ExtractNumber. Compare then evaluates the mode, and returns null for a mode it has no case for,
 * which becomes Binding.DoNothing. ConvertBack repeats the same test rather than inverting it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    public class NumberOperationsConverter : IValueConverter
    {
        /// <summary>
        /// Returned when the test fails. When left null, a boxed false is returned instead.
        /// </summary>
        public object FalseResult { get; set; }

        public OperationMode Mode { get; set; }

        public object TrueResult { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value short-circuits to null, except in IsNull and IsNotNull, which have to
            // see the missing value.
            if (value == null && Mode != OperationMode.IsNull && Mode != OperationMode.IsNotNull)
            {
                return null;
            }

            // Anything that is neither a listed numeric type nor a parsable string becomes null.
            // For example, "abc" under IsNull tests true.
            var input = ExtractNumber(value, culture);
            var par = ExtractNumber(parameter, culture);
            var compareResult = Compare(input, par);

            if (!compareResult.HasValue)
            {
                // Mode None reaches this point, so the target keeps its current value.
                return Binding.DoNothing;
            }

            // TrueResult and FalseResult fall back to boxed booleans when unset.
            return compareResult.Value 
                ? (TrueResult ?? true) 
                : (FalseResult ?? false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }

        private static double? ExtractNumber(object value, CultureInfo culture)
        {
            double? input = null;
            // Only these six primitive types are converted directly. Other numeric types, such as
            // decimal or uint, match neither branch and give null.
            if (value is int || value is double || value is float || value is byte || value is short || value is long)
            {
                input = (double?)System.Convert.ChangeType(value, TypeCode.Double);
            }

            if (!input.HasValue && value is string)
            {
                var stringValue = (string)value;
                if (!string.IsNullOrWhiteSpace(stringValue))
                {
                    double valueAsNumber;
                    // Parsing uses the binding culture, so "1,5" reads as 1.5 under a culture
                    // whose decimal separator is a comma.
                    bool parseResult = double.TryParse(stringValue, NumberStyles.Any, culture, out valueAsNumber);
                    if (parseResult)
                    {
                        input = valueAsNumber;
                    }
                }
            }

            return input;
        }

        private bool? Compare(double? input, double? parameter)
        {
            switch (Mode)
            {
                case OperationMode.IsNull:
                    return !input.HasValue;

                case OperationMode.IsNotNull:
                    return input.HasValue;

                // Object.Equals on the boxed nullables treats two missing numbers as equal. It
                // also treats NaN as equal to NaN.
                case OperationMode.Equal:
                    return Equals(input, parameter);

                case OperationMode.NotEqual:
                    return !Equals(input, parameter);

                case OperationMode.Greater:
                    // Lifted comparisons are false when either side is missing. Example: value 7
                    // with parameter "5" gives true, while value 7 with no parameter gives false.
                    return input > parameter && input.HasValue && parameter.HasValue;

                case OperationMode.GreaterOrEqual:
                    return input >= parameter && input.HasValue && parameter.HasValue;

                case OperationMode.Lesser:
                    return input < parameter && input.HasValue && parameter.HasValue;

                case OperationMode.LesserOrEqual:
                    return input <= parameter && input.HasValue && parameter.HasValue;

                // A missing input is false for both the positive and the negated check here,
                // unlike NotEqual.
                case OperationMode.IsInfinite:
                    return input.HasValue && double.IsInfinity(input.Value);

                case OperationMode.IsNotInfinite:
                    return input.HasValue && !double.IsInfinity(input.Value);

                case OperationMode.IsNaN:
                    return input.HasValue && double.IsNaN(input.Value);

                case OperationMode.IsNotNaN:
                    return input.HasValue && !double.IsNaN(input.Value);
            }

            return null;
        }

        #region OperationMode enum

        public enum OperationMode
        {
            None,

            IsNull,
            IsNotNull,

            Equal,
            NotEqual,
            Lesser,
            Greater,
            LesserOrEqual,
            GreaterOrEqual,

            IsInfinite,
            IsNotInfinite,
            IsNaN,
            IsNotNaN,
        }

        #endregion
    }
}
