namespace Talsara.Wpf.Converter
{
    using System;

    /// <summary>
    /// Add this attribut to the discribe your friendly name resource for the converter.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public sealed class EnumFriendlyNameResourceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the EnumFriendlyNameResourceAttribute class.
        /// </summary>
        /// <param name="strResourceName">Here is the resource entry</param>
        public EnumFriendlyNameResourceAttribute(string strResourceName)
        {
            // The string is a resource key, looked up by EnumToFriendlyNameResourceConverter; an
            // empty one falls back to the member name.
            this.FriendlyNameResource = strResourceName;
        }

        /// <summary>
        /// Gets or sets FriendlyNameResource
        /// </summary>
        public string FriendlyNameResource { get; set; }
    }
}
