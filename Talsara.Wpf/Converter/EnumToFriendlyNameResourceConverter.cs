namespace Talsara.Wpf.Converter
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using System.Windows.Data;

    /// <summary>
    ///   Value converter that can be used for binding <see cref="Enum" /> values to text fields.
    /// </summary>
    /// <remarks>
    ///   The converter needs no instance but can be used statically, because of it is not nessecary to change the ResourceLanguage on RunTime.
    /// </remarks>
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToFriendlyNameResourceConverter : IValueConverter
    {
        /// The m_o resource manager.

        private ResourceManager m_oResourceManager;

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields null, so the target uses its null value.
            if (value == null)
            {
                return null;
            }

            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            if (fieldInfo != null)
            {
                EnumFriendlyNameResourceAttribute[] attributes =
                    (EnumFriendlyNameResourceAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumFriendlyNameResourceAttribute), false);

                // The resource key is the attribute value or, without one, the member name itself.
                var stringResourceName = attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].FriendlyNameResource)
                       ? attributes[0].FriendlyNameResource
                       : value.ToString();

                // GetString uses the current UI culture and returns null for a missing key, so the
                // target shows nothing.
                return GetResourceManager().GetString(stringResourceName);
            }

            // Values that are not enum fields are shown without translation.
            return value.ToString();
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new Exception("Cant convert back");
        }

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The converted value</returns>
        public string Convert(object value)
        {
            return this.Convert(value, null, null, CultureInfo.CurrentCulture) as string;
        }

        /// <summary>
        /// Gets or sets the type of the resource.
        /// </summary>
        /// <value>The type of the resource.</value>
        public string Resources { get; set; }

        /// <summary>
        /// Gets or sets the assembly name.
        /// </summary>
        /// <value>
        /// The name of the assembly.
        /// </value>
        public string AssemblyName { get; set; }

        /// <summary>
        /// Gets the resource manager as the DynamicResource.
        /// </summary>
        /// <returns>The resourcemanager.</returns>
        private ResourceManager GetResourceManager()
        {
            // Created once and cached, so later changes to Resources or AssemblyName have no
            // effect.
            if (this.m_oResourceManager == null)
            {
               // The resource type must resolve, or typeRes is null and this throws.
               var typeRes = Type.GetType(Assembly.CreateQualifiedName(this.AssemblyName, this.Resources));

               this.m_oResourceManager = new ResourceManager(this.Resources, typeRes.Assembly);
            }

            return this.m_oResourceManager;
        }
    }
}
