/*
 * Validates that a collection has no repeated items by mapping each item to an int key and
 * comparing the number of distinct keys with the item count. A non-enumerable or null value
 * throws, not failing validation.
 */
using System;
using System.Collections;
using System.Linq;
using System.ComponentModel.DataAnnotations;

using Talsara.Extensions;

namespace Talsara.Validation
{
    public class NoDuplicatesAllowedAttribute : ValidationAttribute
    {
        public IKeySelector KeySelector { get; set; }

        public NoDuplicatesAllowedAttribute() { }

        public NoDuplicatesAllowedAttribute(Type keySelectorType)
        {
            if (keySelectorType == null)
            {
                throw new ArgumentNullException("keySelectorType");
            }

            // The type needs a public parameterless constructor and must implement IKeySelector,
            // or this throws.
            KeySelector = (IKeySelector)Activator.CreateInstance(keySelectorType);
        }

        public override bool IsValid(object value)
        {
            var enumerable = value as IEnumerable;
            if (enumerable == null)
            {
                throw new InvalidOperationException("The NoDuplicatesAllowedAttribute can only be deployed on properties of types which inherit from IEnumerable!");
            }

            var objectCollection = enumerable.Cast<object>().WhereNotNull().ToArray();

            // Without a KeySelector, keys are hash codes, so distinct items whose hash codes
            // collide count as duplicates. For example, keys 1, 2, 2 give two distinct keys for
            // three items, which is invalid.
            var hashCollection = objectCollection.Select(o => KeySelector != null ? KeySelector.GetKey(o) : o.GetHashCode());

            var distinctCollection = hashCollection.Distinct();

            return distinctCollection.Count() == objectCollection.Length;
        }
    }

    public interface IKeySelector
    {
        int GetKey(object obj);
    }
}
