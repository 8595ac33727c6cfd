/*
 * Collects, for one type, the public properties that carry at least one ValidationAttribute. For
 * each, it stores the attributes in ValidatorMap and a reflection getter in PropertyGetterMap,
 * with both maps keyed by property name. Because both maps keep the same set of names,
 * DataErrorInfo can look up a getter with any ValidatorMap key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Talsara.Validation
{
    internal class ValidationInfo
    {
        public ValidationInfo(Type type)
        {
            ValidatorMap = GetValidators(type);
            PropertyGetterMap = GetPropertyGetterMap(type);
        }

        public Dictionary<string, Func<object, object>> PropertyGetterMap { get; set; }

        public Dictionary<string, ValidationAttribute[]> ValidatorMap { get; private set; }

        private static Dictionary<string, Func<object, object>> GetPropertyGetterMap(Type type)
        {
            // Uses the same filter as GetValidators, so a property gets a getter only if it has an
            // attribute.
            return GetProperties(type).Where(p => GetValidations(p).Length > 0).ToDictionary(p => p.Name, GetValueGetter);
        }

        private static ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            return (ValidationAttribute[])property.GetCustomAttributes(typeof(ValidationAttribute), true);
        }

        private static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            return type.GetTypeInfo().GetProperties();
        }

        private static Dictionary<string, ValidationAttribute[]> GetValidators(Type type)
        {
            return GetProperties(type).Where(p => GetValidations(p).Length > 0).ToDictionary(p => p.Name, GetValidations);
        }

        private static Func<object, object> GetValueGetter(PropertyInfo property)
        {
            // Reads the value through reflection on each call; the null index arguments fit only
            // non-indexed properties.
            return viewmodel => { return property.GetValue(viewmodel, null); };
        }
    }
}
