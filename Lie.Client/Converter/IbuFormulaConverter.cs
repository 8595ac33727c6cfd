/*
 * Renders a unit string with ^ and _ markers as display text, writing the marked parts as
 * superscript or subscript characters through Utf8Mapper. FormatUnitString walks the string one
 * character at a time and keeps three pieces of state: the current writer mode, whether a marker
 * is active, and a bracket depth. Markers and brackets are consumed and never printed.
 * JustStartedSpecialFormating decides whether a '(' opens a formatted group. The converter only
 * works one way; converting back throws.
 */
namespace Lie.Client.Converter
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Windows.Data;

    using Talsara.Tools;

    public class IbuFormulaConverter : IValueConverter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Null or empty input yields null rather than an empty string.
        /// </summary>
        public static object FormatUnitString(string unit)
        {
            if (string.IsNullOrEmpty(unit))
            {
                return null;
            }

            int iBracketCount = 0;
            bool bInSpecialMode = false;
            WriterMode writerMode = WriterMode.Normal;
            StringBuilder sbText = new StringBuilder();
            for (int i = 0; i < unit.Length; i++)
            {
                char cChar = unit.Substring(i, 1)[0];

                switch (cChar)
                {
                    // A marker with no bracket after it keeps its mode for the rest of the string:
                    // "m^2s" writes both 2 and s in superscript.
                    case '^':
                        writerMode = WriterMode.Superscript;
                        bInSpecialMode = true;
                        continue;
                    case '_':
                        writerMode = WriterMode.Subscript;
                        bInSpecialMode = true;
                        continue;
                    // Every '(' is dropped from the output. Only one directly after a marker, or
                    // one nested inside an open group, changes the depth. Trace for "m^(2)": m is
                    // normal, ^ turns on superscript, ( follows ^ so depth becomes 1, 2 is written
                    // as superscript, and ) brings depth to 0 and returns to normal.
                    case '(':
                        if (bInSpecialMode == false)
                        {
                            continue;
                        }

                        if (iBracketCount > 0)
                        {
                            iBracketCount++;
                        }
                        else if (JustStartedSpecialFormating(unit, i))
                        {
                            iBracketCount = 1;
                        }

                        continue;
                    // Closing the outermost group ends the marker. Unmatched ')' characters are
                    // dropped without any effect.
                    case ')':
                        if (bInSpecialMode && iBracketCount > 0)
                        {
                            iBracketCount--;

                            if (iBracketCount == 0)
                            {
                                writerMode = WriterMode.Normal;
                                bInSpecialMode = false;
                            }
                        }

                        continue;
                }

                switch (writerMode)
                {
                    case WriterMode.Subscript:
                        sbText.Append(Utf8Mapper.GetSubscriptChar(cChar));
                        break;
                    case WriterMode.Superscript:
                        sbText.Append(Utf8Mapper.GetSuperscriptChar(cChar));
                        break;
                    default:
                        sbText.Append(cChar);
                        break;
                }
            }

            return sbText.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return FormatUnitString(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Display only!");
        }

        #endregion

        #region Methods

        /// <summary>
        /// True only when the character just before iIndex is '^' or '_'. Index 0 has no
        /// predecessor and returns false.
        /// </summary>
        private static bool JustStartedSpecialFormating(string strString, int iIndex)
        {
            int iPrevIndex = iIndex - 1;

            if (iPrevIndex < 0)
            {
                return false;
            }

            if (strString[iPrevIndex] == '^' || strString[iPrevIndex] == '_')
            {
                return true;
            }

            return false;
        }

        #endregion

        private enum WriterMode
        {
            Normal,
            Subscript,
            Superscript,
        }
    }
}
