/*
 * A property validation attribute for DateTime values that checks either an optional Min and Max
 * range or a position relative to the current UTC time, as chosen by ValidationType. Null and
 * non-DateTime values are always invalid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Talsara.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DateRangeAttribute : ValidationAttribute
    {
        public DateRangeAttribute()
        {
            // Range checking is the default, so an attribute with no settings accepts every
            // DateTime.
            ValidationType = DateValidationType.ValidIfInRange;
        }

        //
        // Summary:
        //     Gets or sets the maximum allowable property value.
        //
        // Returns:
        //     The maximum allowable property value.
        public DateTime? Max { get; set; }
        //
        // Summary:
        //     Gets or sets the minimum allowable property value.
        //
        // Returns:
        //     The minimum allowable property value.
        public DateTime? Min { get; set; }
        public DateValidationType ValidationType { get; set; }


        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return false;
            }

            // The as-cast succeeds only for a boxed DateTime, so values of any other type fail
            // here.
            var dt = value as DateTime?;

            if (dt == null)
            {
                return false;
            }

            var dateValue = (DateTime)value;

            switch (ValidationType)
            {

                case DateValidationType.ValidIfInRange:
                    // Both bounds are inclusive: a value equal to Min or Max passes, and an unset
                    // bound is skipped.
                    if (Min != null && dateValue < Min)
                    {
                        return false;
                    }
                    if (Max != null && dateValue > Max)
                    {
                        return false;
                    }
                    return true;

                case DateValidationType.ValidIfLaterUtc:
                    // These modes compare against DateTime.UtcNow whatever the value's Kind, so a
                    // local time is compared as if it were UTC.
                    return dateValue > DateTime.UtcNow;

                case DateValidationType.ValidIfLaterOrTodayUtc:
                    // Compares against midnight of the current UTC day, so any time today passes,
                    // even one already past.
                    return dateValue >= DateTime.UtcNow.Date;

                case DateValidationType.ValidIfPreviousUtc:
                    return dateValue < DateTime.UtcNow;

                case DateValidationType.ValidIfPreviousOrTodayUtc:
                    var utcNow = DateTime.UtcNow;
                    // A later time on the same UTC date also passes: for example, 23:00 today is
                    // valid when it is now 10:00.
                    return dateValue < utcNow || dateValue.Date == utcNow.Date;

                default:
                    // None and any undeclared value reach here and throw.
                    throw new InvalidOperationException(string.Format("Der {0} '{1}' wurde nicht korrekt implementiert!", typeof(DateValidationType).Name, ValidationType));
            }
        }
    }

    /// <summary>
    /// Selects the rule DateRangeAttribute applies; None has no case and makes IsValid throw.
    /// </summary>
    public enum DateValidationType
    {
        None = 0,
        ValidIfInRange = 1,
        ValidIfLaterUtc = 2,
        ValidIfPreviousUtc = 3,
        ValidIfLaterOrTodayUtc = 4,
        ValidIfPreviousOrTodayUtc = 5
    }
}
