using System;

namespace Talsara.Attributes
{
    /// <summary>
    /// Declares property dependencies for notifying users of this property that dependent properties changed, too.
    /// This attribute can be used repetitive !
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    public sealed class DependsOnAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DependsOnAttribute"/> class.
        /// </summary>
        /// <param name="properties">The names of the properties that the decorated property depends on.</param>
        public DependsOnAttribute(params string[] properties)
        {
            // The array is kept as given. With no arguments it is empty, and the attribute then
            // adds no dependency.
            this.properties = properties;
        }

        /// <summary>
        /// Gets the names of the properties.
        /// </summary>
        /// <value>An array of the names.</value>
        public string[] Properties
        {
            // Returns the stored array itself, so changing its elements changes the attribute
            // instance.
            get { return properties; }
        }

        /// <summary>
        /// Each name is compared by exact, case-sensitive string match against property names of
        /// the decorated type.
        /// </summary>
        private readonly string[] properties;
    }
}
