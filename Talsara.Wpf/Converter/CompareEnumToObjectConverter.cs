using System;
using System.Globalization;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Xaml;

namespace Talsara.Wpf.Converter
{
    /// <summary>
    /// Compare Enum with object
    /// <example>
    /// <local:CompareEnumToObjectConverter Equality="True" Inequality="False"
    ///                                         NestedInClass="Test"
    ///                                         EnumType="TestEnum",
    ///                                         AssemblyName="ExampleApp" 
    /// </example>
    public class CompareEnumToObjectConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the object that should be returned on equality.
        /// </summary>
        /// <value>
        /// The object that should be returned on equality.
        /// </value>
        public object Equality { get; set; }

        /// <summary>
        /// Gets or sets the object that should be returned on missing equality.
        /// </summary>
        /// <value>
        /// The object that should be returned on missing equality.
        /// </value>
        public object Inequality { get; set; }

        /// <summary>
        /// Set this if Enum-Type is nested in a class.
        /// </summary>
        /// <value>
        /// The nested in class.
        /// </value>
        public string NestedInClass { get; set; }
        /// <summary>
        /// Gets or sets the name of the enum type.
        /// </summary>
        /// <value>
        /// The name of the enum type.
        /// </value>
        public string EnumType { get; set; }
        /// <summary>
        /// Names the assembly that holds the enum; when empty, the entry assembly is used.
        /// </summary>
        public string AssemblyName { get; set; }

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
            // Outside a running application, or while a designer is hosting the window, the
            // equality result is always shown.
            if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return this.Equality;
            }
            var strValue = string.Empty;
            var strParameter = string.Empty;

            if (value != null)
            {
                strValue = value.ToString();
            }

            if (parameter != null)
            {
                strParameter = parameter.ToString();
            }

            String assemblyName = AssemblyName;
            if (String.IsNullOrEmpty(assemblyName))
            {
                // GetEntryAssembly can return null when hosted from unmanaged code, so an empty
                // AssemblyName throws there.
                assemblyName = System.Reflection.Assembly.GetEntryAssembly().FullName;
            }

            Type type;
            if (String.IsNullOrEmpty(NestedInClass))
            {
                // If the enum is not nested in any class:
                type = Type.GetType(System.Reflection.Assembly.CreateQualifiedName(assemblyName, EnumType));
            }
            else
            {
                // If there is a class that nests our enum
                var className = System.Reflection.Assembly.CreateQualifiedName(assemblyName, NestedInClass);
                var containerType = Type.GetType(className);
                if (containerType != null)
                {
                    // GetNestedType sees only public nested types, because it uses the default
                    // binding flags.
                    type = containerType.GetNestedType(EnumType);
                }
                else
                {
                    // An unresolved container type means no match rather than an exception.
                    return this.Inequality;
                }

            }
            // Now that we have the Type we use it to parse the string into it and get back an Object that holds the Enum that we could cast to our Type. We use Enum.Parse to do this.
            if (type != null)
            {
                // A strValue that is not a member name or number, including the empty string a
                // null value became, gives the inequality result.
                object variableType;
                try
                {
                    variableType = Enum.Parse(type, strValue);
                }
                catch (ArgumentException)
                {
                    return this.Inequality;
                }
                catch (OverflowException)
                {
                    return this.Inequality;
                }

                // Several members can be given as a list separated by semicolons, commas or pipes;
                // each must parse and is matched case-sensitively.
                string[] parameters = strParameter.Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

                // Contains compares boxed enums with Equals, which matches on type and underlying
                // value.
                if (parameters.Select(strParameter1 => type != null ? Enum.Parse(type, strParameter1) : null).Contains(variableType))
                {
                    return this.Equality;
                }
            }

            return this.Inequality;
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
            throw new NotSupportedException();
        }
    }
}
