/*
 * Marks one given value, such as an enum's undefined member, as invalid. Any value that does not
 * Equals it passes, including null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Talsara.Validation
{
    public class EnumNotUndefinedAttribute : ValidationAttribute
    {
        private readonly object undefinedObject;

        public EnumNotUndefinedAttribute(object undefinedObject)
        {
            if (undefinedObject == null) throw new ArgumentNullException("undefinedObject");
            this.undefinedObject = undefinedObject;
        }


        public override bool IsValid(object value)
        {
            // Equality is decided by the marker's Equals, so a boxed int 0 does not match an enum
            // member whose value is 0.
            return !undefinedObject.Equals(value);
        }
    }
}
