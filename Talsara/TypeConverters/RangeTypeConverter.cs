/*
 * Lets callers such as a property grid turn text into a MathTools.Range and turn a Range back into
 * text. Text goes in through Range.Parse and comes out through Range.ToString. Any other type is
 * handled by the base TypeConverter. A fixed list, built once by the static constructor, is
 * offered as the standard values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Talsara.TypeConverters
{
    public class RangeTypeConverter : TypeConverter
    {
        /// <summary>
        /// Shared by every converter instance and passed to GetStandardValues, so any change to it
        /// shows up in all later calls.
        /// </summary>
        private static readonly List<MathTools.Range> _defaultValues;

        /// <summary>
        /// Runs once before the type is first used, so the list is complete before
        /// GetStandardValues can read it.
        /// </summary>
        static RangeTypeConverter()
        {
            _defaultValues = new List<MathTools.Range>();
            _defaultValues.Add(new MathTools.Range(0, 0));
            _defaultValues.Add(new MathTools.Range(0, 1));
            _defaultValues.Add(new MathTools.Range(-1, 1));
            _defaultValues.Add(new MathTools.Range(-1, 1));
            _defaultValues.Add(new MathTools.Range(1, 1));
        }

        /// <summary>
        /// String is the only source type added here; every other type follows the base rules.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A non-string value, including null, leaves str null, skips parsing and goes to the
            // base converter.
            var str = value as string;
            if (str != null)
            {
                try
                {
                    return MathTools.Range.Parse(str);
                }
                catch (Exception e)
                {
                    // A parse failure is rewrapped so the message names the input and its type,
                    // with the parser's exception kept as InnerException. For example, input abc
                    // gives "Cannot convert 'abc' (System.String) because" followed by the
                    // parser's message.
                    throw new Exception(string.Format("Cannot convert '{0}' ({1}) because {2}", value, value.GetType(), e.Message), e);
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Checked first, so a null target fails before any conversion is attempted.
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            // Only a boxed Range gets the custom text. Anything else, or a destination that
            // CanConvertTo rejects, goes to the base converter.
            if (value is MathTools.Range)
            {
                MathTools.Range range = (MathTools.Range)value;

                if (CanConvertTo(context, destinationType))
                {
                    return range.ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// GetStandardValuesExclusive is not overridden, so the base default of false still accepts
        /// any parseable text beyond this list.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(_defaultValues);
        }

        /// <summary>
        /// Returning true makes hosts ask GetStandardValues for the list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

    }
}
