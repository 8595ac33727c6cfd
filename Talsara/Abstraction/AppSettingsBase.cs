using System;
using System.Linq.Expressions;

namespace Talsara.Abstraction
{
    /// <summary>
    /// Root class for deriving helper classes used to get and set application settings.
    /// This enhances the default App.config based access to settings with strongly type access including additional constraints.
    /// </summary>
    public abstract class AppSettingsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppSettingsBase"/> class.
        /// </summary>
        protected AppSettingsBase()
        {
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public abstract void Save();

        #region Object Access

        /// <summary>
        /// Sets the value for a specified settings item.
        /// </summary>
        /// <typeparam name="TPropertyType">Type of the property.</typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        protected abstract void Set<TPropertyType>(string propertyName, TPropertyType value);

        /// <summary>
        /// Gets a type safe value of an item in the settings.
        /// </summary>
        /// <typeparam name="TPropertyType">Type of the property.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>Returns a type-safe property value from the settings.</returns>
        protected abstract TPropertyType Get<TPropertyType>(string propertyName);

        #endregion Object Access

        #region Methods

        /// <summary>
        /// Gets a property of the <see cref="Talsara.Abstraction.AppSettingsBase"/> object based on a property expression.
        /// Does not require a string key and provides type safety and refactoring support.
        /// </summary>
        /// <typeparam name="TProperty">Type of requested property. Inferred by compiler.</typeparam>
        /// <param name="propertyExpression">Lambda expression selecting the property.</param>
        /// <returns>Returns an object of the selected type <typeparamref name="TProperty"/>.</returns>
        public TProperty Get<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            // The lambda must be a plain member access such as () => MyProperty; the member's name
            // becomes the settings key, so renaming the property also renames the key that is
            // read.
            var propertyName = Reflection.PropertySupport.ExtractPropertyName(propertyExpression);
            // The key is resolved once here, and the derived class's typed Get does the actual
            // lookup and any type conversion.
            return Get<TProperty>(propertyName);
        }

        /// <summary>
        /// Sets the a property of the <see cref="Talsara.Abstraction.AppSettingsBase"/> object to a specific value via a property expression.
        /// Does not require a string key and provides type safety and refactoring support.
        /// </summary>
        /// <typeparam name="TProperty">Type of property in the <see cref="Talsara.Abstraction.AppSettingsBase"/> object. Inferred by compiler.</typeparam>
        /// <param name="propertyExpression">Lambda expression selecting the property.</param>
        /// <param name="value">Value to be set.</param>
        public void Set<TProperty>(Expression<Func<TProperty>> propertyExpression, TProperty value)
        {
            // The key is taken from the selected property's name, so the same lambda used with Get
            // and Set always addresses the same settings item.
            var propertyName = Reflection.PropertySupport.ExtractPropertyName(propertyExpression);
            // TProperty is inferred from the expression, so the value passed in cannot be of a
            // different type than the property.
            Set(propertyName, value);
        }

        #endregion Methods

        #region Get, Set

        /// <summary>
        /// Gets or sets any setting using the indexer with string as key type.
        /// This provides type safety of the return value.
        /// </summary>
        public object this[string key]
        {
            get
            {
                // Reads through the typed Get with object as the type, so callers of the indexer
                // must cast the result themselves.
                return Get<object>(key);
            }
            set
            {
                // Writes as object, so the derived Set receives TPropertyType = object and not the
                // runtime type of the value.
                Set(key, value);
            }
        }

        #endregion Get, Set
    }
}
