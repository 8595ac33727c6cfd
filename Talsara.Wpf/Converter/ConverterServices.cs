/*
 * Converts a loosely typed value, such as a binding value or converter parameter, into a requested
 * type by trying special cases in a fixed order: enums by name, Brushes and Cursors by static
 * property name, DateTime from a tick count, GridLength from a number, then values already
 * assignable, then null defaults, and last Convert.ChangeType. GetAsColor turns "#AARRGGBB" text
 * into a Color and backs the Brushes case when no named brush matches. Both methods are static and
 * share no state.
 */
namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    ///   <para>
    ///       Provides global services for use with the Service class.
    ///   </para>
    /// </summary>
    public static class ConverterServices
    {
        /// <summary>
        /// Changes the type.
        /// </summary>
        /// <param name="oValue">The o value.</param>
        /// <param name="oType">Type of the o.</param>
        /// <param name="oFormatProvieder">The o format provieder.</param>
        /// <returns>The changed type</returns>
        public static object ChangeType(object oValue, Type oType, CultureInfo oFormatProvieder)
        {
            if (oType.IsEnum)
            {
                if (oValue != null)
                {
                    // Enum.Parse accepts a member name or numeric text; an unknown name throws
                    // ArgumentException.
                    return Enum.Parse(oType, oValue.ToString());
                }

                // A null value for an enum type throws rather than giving a default member.
                throw new ArgumentException("Der Wert '" + oValue + "' exisitiert nicht in der Enum vom Typ '"
                    + oType + "'");
            }

            if (oType == typeof(Brushes))
            {
                if (oValue == null)
                {
                    return null;
                }

                // A known name such as "Red" gives the shared brush from Brushes; any other text
                // builds a new brush through GetAsColor.
                PropertyInfo oPropertyInfo = oType.GetProperty(oValue.ToString());
                if (oPropertyInfo != null)
                {
                    return oPropertyInfo.GetValue(null, null);
                }

                return new SolidColorBrush(GetAsColor(oValue));
            }

            if (oType == typeof(Cursors))
            {
                if (oValue == null)
                {
                    return null;
                }

                PropertyInfo oPropertyInfo = oType.GetProperty(oValue.ToString());
                if (oPropertyInfo != null)
                {
                    return oPropertyInfo.GetValue(null, null);
                }

                // An unmatched cursor name gives null.
                return null;
            }

            if (oType == typeof(DateTime))
            {
                if (oValue != null)
                {
                    long s64Result;
                    // Numeric text is read as ticks first, so "0" gives DateTime.MinValue. A null
                    // value skips this block and reaches the null defaults, which give null for
                    // DateTime.
                    if (long.TryParse(oValue.ToString(), out s64Result))
                    {
                        return new DateTime(s64Result);
                    }

                    if (oValue is DateTime)
                    {
                        return oValue;
                    }

                    return null;
                }
            }

            if (oType == typeof(System.Windows.GridLength))
            {
                if (oValue != null)
                {
                    double dResult;
                    // Parsing uses the current culture, so "1,5" may read differently per locale;
                    // a null value again ends as null below.
                    if (double.TryParse(oValue.ToString(), out dResult))
                    {
                        return new System.Windows.GridLength(dResult);
                    }

                    if (oValue is System.Windows.GridLength)
                    {
                        return oValue;
                    }

                    // An unparsable text gives null; a numeric value gives a fixed pixel length.
                    return null;
                }
            }

            if (oValue != null)
            {
                // A value already of the target type, or of a derived type, is returned unchanged.
                if (oType == oValue.GetType() || oType.IsAssignableFrom(oValue.GetType()))
                {
                    return oValue;
                }
            }

            if (oValue == null)
            {
                if (oType == typeof(short) || oType == typeof(int) || oType == typeof(long))
                {
                    // Null gives a boxed zero of the requested numeric type.
                    return Convert.ChangeType(0, oType, CultureInfo.InvariantCulture);
                }

                if (oType == typeof(double) || oType == typeof(float) || oType == typeof(decimal))
                {
                    return Convert.ChangeType(0.0, oType, CultureInfo.InvariantCulture);
                }

                if (oType == typeof(bool))
                {
                    return false;
                }

                return null;
            }

            // Without a format provider the current culture is used; an unconvertible value throws
            // from Convert.ChangeType.
            if (oFormatProvieder != null)
            {
                return Convert.ChangeType(oValue, oType, oFormatProvieder);
            }

            return Convert.ChangeType(oValue, oType);
        }

        /// <summary>
        /// Gets the o value as color.
        /// </summary>
        /// <param name="oValue">The o value.</param>
        /// <returns>The o value as Color</returns>
        public static Color GetAsColor(object oValue)
        {
            if (oValue != null)
            {
                string strColor = oValue.ToString();

                // Init the colors for a color indipendend rendering
                if (strColor.StartsWith("#") && strColor.Length == 9)
                {
                    Byte s32Alpha = Convert.ToByte("0x" + strColor.Substring(1, 2), 16);
                    Byte s32Red = Convert.ToByte("0x" + strColor.Substring(3, 2), 16);
                    Byte s32Green = Convert.ToByte("0x" + strColor.Substring(5, 2), 16);
                    Byte s32Blue = Convert.ToByte("0x" + strColor.Substring(7, 2), 16);

                    return Color.FromArgb(
                        s32Alpha,
                        s32Red,
                        s32Green,
                        s32Blue);
                }
            }

            // A null value or any other text format yields Transparent.
            return Colors.Transparent;
        }
    }
}
