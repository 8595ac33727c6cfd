using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Talsara.Attributes;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Talsara.Serialization;
using Talsara.UI;
using Talsara.UI.Extensions;

namespace Talsara.Base
{
    /// <summary>
    /// <see cref="ExtendedObservableObjectBase"/> extends the abstract class <see cref="ObservableObjectExtended"/>.
    /// It supports threads and enables them during runtime, when any property of the object changes.
    /// Dependencies with all constructors allow handling of dependent properties.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    [CLSCompliant(true)]
    public abstract class ExtendedObservableObjectBase
        : ObservableObjectExtended, ISupportInitialize, ICloneable
    {
        #region fields

        /// <summary>
        /// Holds property values per name. Dispose clears it.
        /// </summary>
        private readonly Dictionary<string, object> propertyValues = new Dictionary<string, object>();
        /// <summary>
        /// Maps a source property to the properties that depend on it. For example, if Total has
        /// [DependsOn("Price")], the entry is "Price" → ["Total"].
        /// </summary>
        private readonly Dictionary<string, string[]> propertyDependencies;

        /// <summary>
        /// Excluded from serialization, so deep copies made by Clone do not share the original's
        /// dispatcher.
        /// </summary>
        [NonSerialized]
        private Dispatcher dispatcher;

        #endregion fields

        #region initialization

        /// <summary>
        /// Protected default constructor, just resolves the property dependencies of the
        /// deriving class.
        /// </summary>
        protected ExtendedObservableObjectBase()
        {
            // Filled once per instance from the attributes of the runtime type, so a derived
            // class's attributes are included.
            propertyDependencies = new Dictionary<string, string[]>();

            // properties of deriving type
            foreach (PropertyInfo prop in GetType().GetProperties())
            {
                // query for expression list of all properties
                string[] baseProps = (from x in GetType().GetProperties()
                                      where (x.GetCustomAttributes(typeof(DependsOnAttribute), false).Cast<DependsOnAttribute>()
                                      .Any(y => y.Properties.Any(z => z == prop.Name)))
                                      select x.Name).ToArray();

                // add properties with dependencies to the dictionary
                if (baseProps.Any())
                    propertyDependencies.Add(prop.Name, baseProps);
            }
            // Taken from the constructing thread. A worker thread without a dispatcher gets one
            // created for it.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion initialization

        /// <summary>
        /// Creates a deep copy of the object using data contract serialization.
        /// </summary>
        /// <returns>Returns a deep copy of the object.</returns>
        public virtual object Clone()
        {
            // A data contract round-trip, so only DataMember state is copied. Handlers, the
            // context and the dispatcher are not carried over.
            return this.MakeDeepCopy(SerializerType.DataContract);
        }

        /// <summary>
        /// Verifies if a specific property is present in the object.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns>True if property name is present in the object.</returns>
        public override bool HasPropertyName(string propertyName)
        {
            // Uses TypeDescriptor, so properties added by custom type descriptors count as well,
            // not just reflected ones.
            return TypeDescriptor.GetProperties(this)[propertyName] != null;
        }

        /// <summary>
        /// Raises the property changed event for all of its properties.
        /// </summary>
        public void OnPropertyChanged(int level = 128)
        {
            // Only public instance properties take part, including those inherited from every
            // ancestor.
            var currentObjectProperties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name);

            // lastBaseType trails one step behind the walk. Level 0 or 1 compares against the
            // direct base, and level 2 compares against the grandparent.
            var baseType = GetType().BaseType;
            var lastBaseType = baseType;
            while (baseType != null && level-- > 0 && baseType != typeof(object))
            {
                lastBaseType = baseType;
                baseType = baseType.BaseType;
            }
            // lastBaseType is null only for a type with no base, which means every property is
            // raised.
            if (lastBaseType != null)
            {
                var subClassProperties = lastBaseType.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name);
                var diffProperties = currentObjectProperties.Except(subClassProperties);

                foreach (var diffProperty in diffProperties)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs(diffProperty));
                }
            }
            else
            {
                foreach (var pName in currentObjectProperties)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs(pName));
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Latest check is a VerifyPropertyName which is only for Checking Debug-Informations")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Latest check is a VerifyPropertyName which is only for Checking Debug-Informations")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Latest check is a VerifyPropertyName which is only for Checking Debug-Informations")]
        public override void VerifyPropertyName(string propertyName)
        {
            // Look up the property name among the public instance properties of this object.
            var pd = TypeDescriptor.GetProperties(this)[propertyName];
        }

        #region Overrides

        protected override void Dispose(bool disposeManaged)
        {
            if (!Disposed)
            {
                if (disposeManaged)
                {
                    // Only managed cleanup clears the values. The base call below still runs to
                    // unsubscribe handlers and set Disposed.
                    if (propertyValues != null)
                        propertyValues.Clear();
                    this.dispatcher = null;
                }
            }
            // Always called, even when already disposed; the base class then returns early on its
            // own Disposed check.
            base.Dispose(disposeManaged);
        }

        #endregion Overrides
    }
}
