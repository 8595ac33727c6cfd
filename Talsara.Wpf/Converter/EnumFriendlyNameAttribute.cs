namespace Talsara.Wpf.Converter
{
    using System;

    /// <summary>
    /// Add this attribut to the discribe your friendly name for the converter EnumFriendlyNameResourceAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class EnumFriendlyNameAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the EnumFriendlyNameResourceAttribute class.
        /// </summary>
        /// <param name="strAttribute">Here is the friendly name</param>
        public EnumFriendlyNameAttribute(String strAttribute)
        {
            // An empty or null name falls back to the member name in EnumToFriendlyNameConverter.
            this.FriendlyName = strAttribute;
        }

        /// <summary>
        /// Gets or sets FriendlyNameResource
        /// </summary>
        public string FriendlyName { get; set; }
    }
}
