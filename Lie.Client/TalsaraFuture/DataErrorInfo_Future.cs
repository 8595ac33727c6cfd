using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Lie.Client.TalsaraFuture
{
    /// <summary>
    /// Helper methods for <c>IDataErrorInfo</c>
    /// </summary>
    public static class DataErrorInfo_Future
    {
        private static readonly Dictionary<Type, ValidationInfo_Future> _cachedValidators = new Dictionary<Type, ValidationInfo_Future>();
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Gets the error messages for all validated properties of the given instance; this method uses reflection under the hood, what might have a performance impact
        /// </summary>
        /// <param name="instance">the instance to validate</param>
        /// <returns>An error message indicating what is wrong with this object. The default is an empty string ("").</returns>
        public static string GetError(object instance)
        {
            if (instance == null)
            {
                // A null instance gives null, not the empty string returned when there are no
                // errors.
                return null;
            }

            var validationInfo = GetValidationInfo(instance.GetType());

            // One message per property in the validator map; blank or whitespace results are
            // dropped.
            var errors = validationInfo.ValidatorMap
                .Select(
                    validator => validationInfo.GetErrorMessage(instance, validator.Key)
                    ).Where(e => !string.IsNullOrWhiteSpace(e));

            // Messages are joined by newlines; an object with no failing property gives "".
            return string.Join(Environment.NewLine, errors);
        }

        /// <summary>
        /// Gets the error message for the property with the given name this method uses reflection over the hood, what might have a performance impact
        /// </summary>
        /// <param name="instance">the instance to validate</param>
        /// <param name="propertyName">Name of the property to check</param>
        /// <returns>An error message indicating what is wrong with this property. The default is an empty string ("").</returns>
        public static string GetErrorForProperty(object instance, string propertyName)
        {
            if (instance == null)
            {
                return null;
            }

            // A null or blank property name returns null without building validation info for the
            // type.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                return null;
            }

            var validationInfo = GetValidationInfo(instance.GetType());
            return validationInfo.GetErrorMessage(instance, propertyName);
        }

        private static ValidationInfo_Future GetValidationInfo(Type type)
        {
            // use cache to lazy load type specific validator
            lock (_lockObject)
            {
                // Looked up and stored under one lock so that concurrent first calls for one type
                // create a single ValidationInfo_Future.
                if (!_cachedValidators.ContainsKey(type))
                {
                    var validationInfo = new ValidationInfo_Future(type);
                    _cachedValidators[type] = validationInfo;
                }

                return _cachedValidators[type];
            }
        }
    }
}
