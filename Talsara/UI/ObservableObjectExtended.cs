/*
 * Keeps property values in a dictionary keyed by name instead of in backing fields, so derived
 * properties read through Get and write through Set or SetAndRaisePropertyChanged. At
 * construction, and again on deserialisation, it scans the type's properties for DependsOn
 * attributes. From these it builds a map from each property to the properties that depend on it,
 * so a change to one also announces its dependents. Between BeginInit and EndInit, notifications
 * for the properties that were set are queued and raised once each at EndInit. Updates to the
 * value store happen under a lock.
 */
#region Using Directives
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Talsara.Attributes;
using Talsara.Reflection;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.Linq;
#endregion Using Directives

namespace Talsara.UI
{
    [DataContract(IsReference = true)]
    [Serializable]
    [CLSCompliant(true)]
    public class ObservableObjectExtended : ObservableObject, IDisposable
    {
        /// <summary>
        /// Holds the properties set while initialising, each name once and in the order first set,
        /// for EndInit to raise.
        /// </summary>
        private Collection<string> collectedProperties = new Collection<string>();
        private object             locker              = new object();
        /// <summary>
        /// Stores property values by property name; a missing key reads as default(T).
        /// </summary>
        private Dictionary<string, object> propertyValues = new Dictionary<string, object>();
        protected ObservableObjectExtended()
        {
            // The dependency map is built before the virtual Initialize runs, so an override that
            // sets properties already gets its dependents announced. Initialize runs before the
            // bodies of derived constructors.
            InitializeInternal();
            Initialize();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool isInitialising;
        /// <summary>
        /// Maps a property name to the names of the properties whose DependsOn attribute lists it.
        /// </summary>
        private Dictionary<string, string[]> propertyDependencies;

        /// <summary>
        /// There is no nesting count: a second BeginInit has no extra effect, and one EndInit ends
        /// the batch.
        /// </summary>
        public void BeginInit()
        {
            isInitialising = true;
        }

        public void EndInit()
        {
            // Throws when no batch is open, which includes a second EndInit in a row.
            if (!isInitialising)
                throw new InvalidOperationException("call BeginInit before EndInit()");

            isInitialising = false;
            foreach (var p in collectedProperties)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(p));
            }
            collectedProperties.Clear();
        }

        public virtual bool HasPropertyName(string propertyName)
        {
            // GetRuntimeProperty searches public properties only, so this is the test that lets
            // Set reject names that are not public properties.
            var property = GetType().GetRuntimeProperty(propertyName);
            return property != null;
        }

        public virtual void VerifyPropertyName(string propertyName)
        {
            HasPropertyName(propertyName);
        }

        protected override void Dispose(bool disposeManaged)
        {
            // Stored values are cleared only on the first managed dispose; after that, Get returns
            // default for every property.
            if (!Disposed)
            {
                if (disposeManaged)
                    propertyValues.Clear();
            }

            base.Dispose(disposeManaged);
        }

        protected T Get<T>(Expression<Func<T>> propertyExpresssion)
        {
            string propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            return Get<T>(propertyName);
        }

        /// <summary>
        ///     Holt eine bereits im ObservableObject gespeicherte Eigenschaft des Typs T, welche
        ///     den Wert beinhaltet.
        ///     Vorsicht bei der Verwendung in UI-Bindungen!
        /// </summary>
        protected T Get<T>([CallerMemberName] string name = "")
        {
            // An absent name gives default(T). A stored value of another type makes the cast
            // throw, for example an int stored and read as long gives an InvalidCastException.
            return propertyValues.ContainsKey(name) ? (T) propertyValues[name] : default(T);
        }

        /// <summary>
        ///     Liefert eine Kollektion aller im ObservableObject gespeicherten Werte.
        /// </summary>
        protected Dictionary<string, object> GetStoredValues()
        {
            // Returns a copy of the dictionary, so callers cannot add or remove entries in the
            // store, although the stored objects themselves are shared.
            return new Dictionary<string, object>(propertyValues);
        }

        private void InitializeInternal()
        {
            propertyDependencies = new Dictionary<string, string[]>();
            foreach (var p in GetType().GetRuntimeProperties())
            {
                // For each property p, collects the properties whose DependsOn attribute lists the
                // name of p. For example, FullName marked DependsOn("FirstName") yields FirstName
                // → [FullName]. Every pair of properties is checked, so the work grows with the
                // square of the property count.
                var dependentProperties = GetType().GetRuntimeProperties()
                                              .Where(x => x.GetCustomAttributes(typeof (DependsOnAttribute), false).Cast<DependsOnAttribute>().Any
                                                  (y => y.Properties.Any(z => z == p.Name)))
                                              .Select(x => x.Name)
                                              .ToArray();
                // A property that nothing depends on gets no entry, which is why lookups use
                // ContainsKey.
                if (dependentProperties.Any())
                {
                    propertyDependencies.Add(p.Name, dependentProperties);
                }
            }
        }

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Deserialisation runs neither field initialisers nor the constructor, so the store is
        /// set up here before the members are read in.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            collectedProperties = new Collection<string>();
            locker = new object();
            propertyValues = new Dictionary<string, object>();
            // Also rebuilds the dependency map that SetAndRaisePropertyChanged reads.
            InitializeInternal();
        }

        protected bool SetAndRaisePropertyChanged<T>(T value, Expression<Func<T>> propertyExpresssion)
        {
            string propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            return SetAndRaisePropertyChanged(value, propertyName);
        }


        protected bool Set<T>(T value, Expression<Func<T>> propertyExpresssion)
        {
            string propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            return Set(value, propertyName);
        }

        /// <summary>
        ///     Speichert einen Wert der Property des Typs T im ObservableObject, die den den gleichen Namen
        ///     wie das Member bzw. die Property hat, von der die Methode aus aufgerufen wird.
        ///     Der Name der Property wird über die Attribute [CallerMemberName] des Parameters member bestimmt.
        /// </summary>
        protected bool Set<T>(T value, [CallerMemberName] string member = null)
        {
            // An explicitly passed null or empty name is rejected before any lookup, and so is a
            // name that is not a public property.
            if (string.IsNullOrEmpty(member))
            {
                throw new ArgumentException("value does not fall within the expected range.", "member");
            }
            if (!HasPropertyName(member))
            {
                throw new InvalidOperationException("member not a public property");
            }

            bool isValueChanged = false;
            T    currentValue   = default(T);
            // The read, the comparison and the write happen under one lock, so two concurrent Set
            // calls cannot both see the old value and both report a change.
            lock (locker)
            {
                object result;
                if (!propertyValues.TryGetValue(member, out result))
                {
                    result = default(T);
                }
                else
                {
                    currentValue = (T)result;
                }

                // An absent entry compares as default(T), so setting the default on an unset
                // property returns false and stores nothing; for example, Set(0) for an unset int.
                // Object.Equals handles null on either side.
                if (!Equals(value, currentValue))
                {
                    isValueChanged = true;
                
                    if (propertyValues.ContainsKey(member))
                    {
                        propertyValues[member] = value;
                    }
                    else
                    {
                        propertyValues.Add(member, value);
                    }
                }
            }
            // Returns true only when the stored value was replaced or added.
            return isValueChanged;
        }

        protected bool SetAndRaisePropertyChanged<T>(T value, [CallerMemberName] string member = null)
        {
            if (string.IsNullOrEmpty(member))
            {
                throw new ArgumentException("value does not fall within the expected range.", "member");
            }

            // The notification below is raised or queued whatever Set returns, so assigning an
            // equal value still notifies.
            bool result = Set(value, member);

            // While initialising, the name is queued instead of raised, and EndInit raises it
            // later.
            if (isInitialising)
            {
                if (!collectedProperties.Contains(member))
                    collectedProperties.Add(member);
            }
            else
                OnPropertyChanged(new PropertyChangedEventArgs(member));

            // Dependents are announced at once, even during initialisation and even when the value
            // did not change.
            if (propertyDependencies.ContainsKey(member))
            {
                foreach (var dependency in propertyDependencies[member])
                {
                    OnPropertyChanged(new PropertyChangedEventArgs(dependency));
                }
            }

            return result;
        }
    }
}
