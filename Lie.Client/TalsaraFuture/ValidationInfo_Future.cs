using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Talsara.Localization;
using JetBrains.Annotations;

namespace Lie.Client.TalsaraFuture
{
    /// <summary>
    /// Contains information about validation like the validation and the validation getter for a viewmodel to enhance.
    /// </summary>
    /// <remarks>Can be instanced once per viewmodel type since operations will be thread safe for viewmodel instances.</remarks>
    internal class ValidationInfo_Future
    {
        public ValidationInfo_Future(Type type)
        {
            // Both maps are built from the same filter, so every key in the getter map also has an
            // entry in the validator map; the lookup in GetErrorMessage relies on this.
            ValidatorMap = GetValidators(type);
            PropertyGetterMap = GetPropertyGetterMap(type);
        }

        [NotNull]
        public Dictionary<string, Func<object, object>> PropertyGetterMap { get; set; }

        [NotNull]
        public Dictionary<string, ValidationAttribute[]> ValidatorMap { get; private set; }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="instance">The viewmodel to consult.</param>
        /// <param name="propertyName">Name of the property to read validation messages for.</param>
        /// <returns>All messages of failed validations separated by a new line or <c>null</c> if the property has no validations.</returns>
        public string GetErrorMessage(object instance, string propertyName)
        {
            // Properties without validation attributes are absent from the map, so they yield null
            // rather than an empty string.
            if (!PropertyGetterMap.ContainsKey(propertyName))
            {
                return null;
            }

            // Reads the current value through reflection each time, so one instance of this class
            // can serve any number of viewmodels of the same type.
            var propertyValue = PropertyGetterMap[propertyName].Invoke(instance);

            // A localized resource message wins over ErrorMessage; a fallback text naming the
            // attribute type, property and instance is used when neither is set.
            var errors = from invalid in ValidatorMap[propertyName].Where(v => !v.IsValid(propertyValue)).ToArray()
                let translatedMessage = string.IsNullOrWhiteSpace(invalid.ErrorMessageResourceName) ? null : LocalizationHelper.GetLocalizedString(invalid.ErrorMessageResourceName)
                         select translatedMessage ?? invalid.ErrorMessage ?? string.Format("No error message configured by ({0}.{1} on {2}!)", invalid.GetType(), propertyName, instance);

            // Returns an empty string, not null, when the property has validations and all of them
            // pass.
            return string.Join(Environment.NewLine, errors);
        }

        /// <summary>
        /// Gets the properties of the viewmodel type.
        /// </summary>
        /// <param name="type">The type of the viewmodel to fetch info from.</param>
        /// <returns>A collection of all properties of the viewmodel.</returns>
        private static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            return type.GetTypeInfo().GetProperties();
        }

        /// <summary>
        /// Gets the property getter map.
        /// </summary>
        private static Dictionary<string, Func<object, object>> GetPropertyGetterMap(Type type)
        {
            return GetProperties(type).Where(p => GetValidations(p).Length > 0).ToDictionary(p => p.Name, GetValueGetter);
        }

        /// <summary>
        /// Gets a collection of all validations per property of the viewmodel.
        /// </summary>
        /// <param name="property">The property to get validations for.</param>
        /// <returns>An array of property validations.</returns>
        private static ValidationAttribute[] GetValidations(PropertyInfo property)
        {
            // Inherited attributes are included, so validations declared on a base class property
            // also apply.
            return (ValidationAttribute[])property.GetCustomAttributes(typeof(ValidationAttribute), true);
        }

        /// <summary>
        /// Constructs a dictionary containing all properties as keys which have property validations + those validations as value. This method fills the ValidatorMap property.
        /// </summary>
        private static Dictionary<string, ValidationAttribute[]> GetValidators(Type type)
        {
            return GetProperties(type).Where(p => GetValidations(p).Length > 0).ToDictionary(p => p.Name, GetValidations);
        }

        /// <summary>
        /// Creates a function that reads the value of the given property from a viewmodel.
        /// </summary>
        private static Func<object, object> GetValueGetter(PropertyInfo property)
        {
            // The returned getter throws if the viewmodel is not of the type the property was read
            // from.
            return viewmodel => property.GetValue(viewmodel, null);
        }
    }
}
