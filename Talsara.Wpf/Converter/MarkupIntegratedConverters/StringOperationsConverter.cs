/*
 * Applies one string operation, chosen by Mode, to a bound value turned into text. Convert renders
 * a non-string value with ToString and hands the text, the parameter and the culture to Operate,
 * which switches on Mode. ConvertBack runs the same forward operation, so a two-way binding trims
 * or recases the text in both directions. Only the SubString mode reads the converter parameter.
 */
using System;
using System.Globalization;
using Talsara.Wpf.Converter.Base;

namespace Talsara.Wpf.Converter.MarkupIntegratedConverters
{
    public class StringOperationsConverter : FromMarkupUsableConverter
    {
        public OperationMode Mode { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-string value is rendered with ToString, so an int 42 is processed as "42".
            string input = value as string ?? value.ToString();
            return Operate(input, parameter, culture);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is not an inverse: the source receives the same transformed text that the
            // target would.
            return Convert(value, targetType, parameter, culture);
        }

        /// <summary>
        /// The start index comes from an int parameter, or from parsing a string parameter with the
        /// binding culture. If parsing fails or the parameter is neither type, TryParse leaves the
        /// index at 0 and the whole input comes back. Example: "Hello" with parameter "2" gives
        /// "llo". A negative index, or one larger than the length, makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetSubstring(string input, object parameter, CultureInfo culture)
        {
            int substringIndex;

            if (parameter is int)
            {
                substringIndex = (int)parameter;
            }
            else
            {
                int.TryParse(parameter as string, NumberStyles.Integer, culture, out substringIndex);
            }

            return input.Substring(substringIndex);
        }

        private string Operate(string input, object parameter, CultureInfo culture)
        {
            if (input == null)
            {
                return null;
            }

            switch (Mode)
            {
                // Covers None and any undefined enum value; the input is returned unchanged.
                default:
                    return input;

                case OperationMode.Trim:
                    return input.Trim();

                case OperationMode.TrimStart:
                    return input.TrimStart();

                case OperationMode.TrimEnd:
                    return input.TrimEnd();

                // The input is never null at this point, so this case only maps "" to null.
                // NullOrWhiteSpaceToNull additionally maps whitespace-only text such as "  " to
                // null.
                case OperationMode.NullOrEmptyToNull:
                    return string.IsNullOrEmpty(input) ? null : input;

                case OperationMode.NullOrWhiteSpaceToNull:
                    return string.IsNullOrWhiteSpace(input) ? null : input;

                case OperationMode.ToLower:
                    // Casing follows the culture the binding passes in; the Invariant modes below
                    // ignore it.
                    return input.ToLower(culture);

                case OperationMode.ToUpper:
                    return input.ToUpper(culture);

                case OperationMode.ToLowerInvariant:
                    return input.ToLowerInvariant();

                case OperationMode.ToUpperInvariant:
                    return input.ToUpperInvariant();

                case OperationMode.SubString:
                    return GetSubstring(input, parameter, culture);
            }
        }

        #region OperationMode enum

        /// <summary>
        /// Selects the operation Operate performs. SubString is the only value that makes the
        /// converter parameter matter.
        /// </summary>
        public enum OperationMode
        {
            None,
            TrimStart,
            TrimEnd,
            Trim,
            NullOrEmptyToNull,
            NullOrWhiteSpaceToNull,
            ToLower,
            ToUpper,
            ToLowerInvariant,
            ToUpperInvariant,
            SubString,
        }

        #endregion
    }
}
