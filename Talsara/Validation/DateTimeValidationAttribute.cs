/*
 * Validates that a value is a DateTime within optional inclusive Minimum and Maximum bounds. Null
 * and values of other types are invalid. With neither bound set, every DateTime passes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Talsara.Validation
{
    public class DateTimeValidationAttribute : ValidationAttribute
    {

        public DateTime? Minimum { get; set; }


        public DateTime? Maximum { get; set; }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return false;
            }

            var dt = value as DateTime?;

            if (dt == null)
            {
                return false;
            }

            DateTime dateTimeValue = (DateTime)value;
            // A bound left null is not checked, and a value equal to a bound passes.
            if (Minimum != null)
            {
                if (dateTimeValue < Minimum)
                {
                    return false;
                }
            }

            if (Maximum != null)
            {
                if (dateTimeValue > Maximum)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
