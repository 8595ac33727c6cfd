using System;

namespace Talsara.Attributes
{
    /// <summary>
    /// Ignores a property in an <see cref="Talsara.UI.ObservableObjectExtended"/> implementation when calculating <see cref="Talsara.UI.ObservableObjectExtended.IsDirty"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IsDirtyIgnoreAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IsDirtyIgnoreAttribute"/> class.
        /// </summary>
        public IsDirtyIgnoreAttribute()
        { }
    }
}
