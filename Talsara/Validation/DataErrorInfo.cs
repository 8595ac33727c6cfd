/*
 * Builds validation error text for any object from the ValidationAttributes on its public
 * properties. Both methods take a ValidationInfo for the runtime type from a static cache that is
 * filled under a lock, so the reflection work runs once per type. GetError covers every property
 * and GetErrorForProperty covers one. Messages are joined with newlines, and an empty string means
 * nothing failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Talsara.Localization;

namespace Talsara.Validation
{
    public static class DataErrorInfo
    {
        private static readonly Dictionary<Type, ValidationInfo> _cachedValidators = new Dictionary<Type, ValidationInfo>();
        private static readonly object _lockObject = new object();

        public static string GetError(object instance)
        {
            var validationInfo = GetValidationInfo(instance.GetType());
            // Pairs each property name with each of its attributes, reads the value through the
            // getter stored under the same key, and keeps the attributes whose IsValid is false. A
            // null instance throws at GetType.
            var validationAttributes = validationInfo.ValidatorMap.SelectMany(validator => validator.Value, (validator, attribute) => new { validator, attribute })
                                                      .Where(a => !a.attribute.IsValid(validationInfo.PropertyGetterMap[a.validator.Key].Invoke(instance)))
                                                      .Select(a => a.attribute);

            // Here ErrorMessage wins, and the resource name is localized only when ErrorMessage is
            // null.
            var messages = validationAttributes.Select(att => att.ErrorMessage ?? LocalizationHelper.GetLocalizedString(att.ErrorMessageResourceName));
            return string.Join(Environment.NewLine, messages.ToArray());
        }

        public static string GetErrorForProperty(object instance, string propertyName)
        {
            var typeInfo = GetValidationInfo(instance.GetType());
            // Only properties that carry a validation attribute are in the map, so an unknown or
            // unvalidated name yields null, not an empty string.
            if (!typeInfo.PropertyGetterMap.ContainsKey(propertyName))
            {
                return null;
            }

            object propertyValue = typeInfo.PropertyGetterMap[propertyName].Invoke(instance);

            var invalidItems = typeInfo.ValidatorMap[propertyName].Where(v => !v.IsValid(propertyValue)).ToArray();

            // Unlike GetError, a localized resource string wins over ErrorMessage. If both are
            // null, a placeholder naming the attribute type and the instance is used.
            var messages = invalidItems.Select(invalid => new { invalid, message = invalid.ErrorMessage }).
                Select(a => new { a, translatedMessage = a.invalid.ErrorMessageResourceName == null ? null : LocalizationHelper.GetLocalizedString(a.invalid.ErrorMessageResourceName) })
                .Select(a => a.translatedMessage ?? a.a.message ?? string.Format("No message! ({0} on {1})", a.a.invalid.GetType(), instance));
            return string.Join(Environment.NewLine, messages);
        }

        private static ValidationInfo GetValidationInfo(Type type)
        {
            lock (_lockObject)
            {
                // Looked up and stored under one lock so that only one ValidationInfo is ever
                // stored for each type.
                if (!_cachedValidators.ContainsKey(type))
                {
                    var newValidationInfo = new ValidationInfo(type);
                    _cachedValidators[type] = newValidationInfo;
                }
                return _cachedValidators[type];
            }
        }
    }
}
