using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.Converter
{
    /// <summary>
    /// Returns Equality when any bound enum value matches any enum name in the converter parameter,
    /// otherwise Inequality. The enum type is resolved by name at every call from AssemblyName,
    /// NestedInClass and EnumType.
    /// </summary>
    public class ContainsEnumToObjectConverter : IValueConverter, IMultiValueConverter
    {
        /// <summary>
        /// Das Objekt, das hier zugewiesen wird, wenn ein Vergleich true ergibt, wird wiedergegeben
        /// </summary>
        public object Equality { get; set; }

        /// <summary>
        /// Der Wert, wenn kein Vergleich true ergibt
        /// </summary>
        public object Inequality { get; set; }

        /// <summary>
        /// Gibt den Namen der Klasse, in der der Enum geschachtelt ist
        /// </summary>
        public String NestedInClass { get; set; }

        /// <summary>
        /// Gibt den exakten Namen des Enums an
        /// </summary>
        public string EnumType { get; set; }

        /// <summary>
        /// gibt den Namen der Assembly, die den Enum hält; wird dieser nicht angegeben, wird die EntryAssembly genommen
        /// </summary>
        public string AssemblyName { get; set; }


        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // In design mode, or when no application or main window exists yet, Equality is
            // returned without resolving the enum type.
            if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return this.Equality;
            }

            List<object> parsedValues = this.ConvertEnumList(values);
            if (parameter != null)
            {
                var para = parameter.ToString();

                // The parameter may list several names split by ';', ',' or '|'. For example
                // "A;B|C" gives three names, and empty pieces are dropped.
                string[] split = para.Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

                var para_parsedValues = this.ConvertEnumList(split);

                // Contains relies on boxed enum Equals, so it matches by type and value and not by
                // reference.
                if (parsedValues.Any(para_parsedValues.Contains))
                {
                    return Equality;
                }

            }

            return this.Inequality;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (Application.Current == null || Application.Current.MainWindow == null || DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return this.Equality;
            }

            List<object> parsedValues = this.ConvertEnumList(value);
            if (parameter != null)
            {
                var para = parameter.ToString();

                string[] split = para.Split(new[] { ';', ',', '|' }, StringSplitOptions.RemoveEmptyEntries);

                var para_parsedValues = this.ConvertEnumList(split);

                if (parsedValues.Any(para_parsedValues.Contains))
                {
                    return Equality;
                }

            }

            return this.Inequality;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }


        private List<object> ConvertEnumList(object value)
        {
            List<object> result = new List<object>();

            if (value != null)
            {
                // A string is also IEnumerable, but a string value is parsed as a whole name and
                // not one character at a time.
                if (value is IEnumerable enumerable && !(value is string))
                {
                    var enumer = enumerable.GetEnumerator();
                    while (enumer.MoveNext())
                    {
                        object val = this.ConvertEnumValue(enumer.Current);
                        // Null marks an enum type that could not be resolved, and it is left out.
                        // Such a list never matches, so the result is Inequality.
                        if (val != null)
                        {
                            result.Add(val);
                        }
                    }
                }
                else
                {
                    object val = this.ConvertEnumValue(value);
                    if (val != null)
                    {
                        result.Add(val);
                    }
                }
            }

            return result;
        }

        private object ConvertEnumValue(object current)
        {
            string assembly = this.AssemblyName;
            if (string.IsNullOrEmpty(assembly))
            {
                // When no AssemblyName is set, the entry assembly is used. GetEntryAssembly can
                // return null in some hosts, for example the designer, which the design-mode check
                // above avoids.
                assembly = Assembly.GetEntryAssembly().FullName;
            }

            Type enumType;
            if (String.IsNullOrEmpty(NestedInClass))
            {
                /* Enum ist nicht innerhalb einer anderen Klasse als nested type gekapselt */
                enumType = Type.GetType(Assembly.CreateQualifiedName(assembly, this.EnumType));
            }
            else
            { /* Enum ist innerhalb einer anderen Klasse als nested type gekapselt */
                string nestedInClass = Assembly.CreateQualifiedName(
                        assembly,
                        NestedInClass);

                // Äußere Klasse vom Assembly laden
                var nestedClass = Type.GetType(nestedInClass);
                if (nestedClass != null)
                {
                    // GetNestedType by default finds only public nested types.
                    enumType = nestedClass.GetNestedType(this.EnumType);
                }
                else
                {
                    return null;
                }
            }

            if (enumType != null)
            {
                string currentValue = string.Empty;
                if (current != null)
                {
                    currentValue = current.ToString();
                }
                // Enum.Parse throws on an unknown name and on the empty string that is used for
                // null, so a null item or a name that does not exist is left out like an
                // unresolved type.
                try
                {
                    return Enum.Parse(enumType, currentValue);
                }
                catch (ArgumentException)
                {
                    return null;
                }
                catch (OverflowException)
                {
                    return null;
                }
            }

            return null;
        }
    }
}
