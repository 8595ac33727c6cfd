/*
 * Validation attribute that fails for null and for value types equal to their default, such as 0
 * or false. Any non-null reference value passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Talsara.Validation
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NotDefaultAttribute : ValidationAttribute
    {

        public override bool IsValid(object value)
        {
            return HasTheObjectDefaultValue(value);
        }

        private static bool HasTheObjectDefaultValue(object value)
        {
            if (value == null) { return false; }
            var objType = value.GetType();
            // Returns true, meaning valid, when the value is not a value type or differs from a
            // freshly created default of its type.
            return !objType.GetTypeInfo().IsValueType || !value.Equals(Activator.CreateInstance(objType));
        }
    }
}
