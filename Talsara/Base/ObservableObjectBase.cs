/*
 * Provides an abstract base for objects that report property changes through
 * INotifyPropertyChanged, together with an Enabled flag, cloning and a disposed flag. The
 * expression, string and bulk overloads of OnPropertyChanged all pass through the protected
 * OnPropertyChanged(PropertyChangedEventArgs), so an override there sees every raise. Cloning
 * serialises the whole object graph, so subclasses and the objects their fields refer to must be
 * serialisable. Both events are excluded from serialisation, so no subscriber is carried into a
 * deep copy. Dispose only marks the instance as disposed.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Talsara.Reflection;
#endregion Using Directives

namespace Talsara.Base
{
    [DataContract(IsReference = true)]
    [Serializable]
    [DebuggerStepThrough]
    [CLSCompliant(true)]
    public abstract class ObservableObjectBase : INotifyPropertyChanged, ICloneable, IDisposable
    {
        #region Construction

        protected ObservableObjectBase()
        {
        }

        #endregion Construction

        #region Properties

        public Boolean Disposed { get; private set; }
        /// <summary>
        /// Setting the current value returns early and raises nothing. Otherwise Enabled and
        /// Disabled are both announced, because Disabled is computed from the same field, and
        /// EnabledChanged fires last.
        /// </summary>
        public virtual Boolean Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                if (enabled == value)
                {
                    return;
                }
                enabled = value;
                OnPropertyChanged(() => Enabled);
                OnPropertyChanged(() => Disabled);
                OnEnabledChanged();
            }
        }
        public Boolean Disabled
        {
            get
            {
                return !enabled;
            }
        }

        #endregion Properties

        #region Operations
        public Boolean HasPropertyName(String propertyName)
        {
            // Looks the name up in the TypeDescriptor property collection of this instance, and
            // gives false when no descriptor has that name.
            return TypeDescriptor.GetProperties(this)[propertyName] != null;
        }
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler t = PropertyChanged;
            if (t != null)
                t.Invoke(this, e);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpresssion)
        {
            String propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        [Obsolete("Der Magic-String sollte durch die Expression Variante ersetzt werden!")]
        public void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises a notification for every public instance property of the runtime type, except
        /// names that are also public on an ancestor. That ancestor is found by walking up at most
        /// level steps and stopping below Object. Example: for C : B : ObservableObjectBase, the
        /// default of 128 ends on ObservableObjectBase, so the properties of C and B are raised but
        /// not Enabled, Disabled or Disposed. A level of 1 or 0 ends on B, so only names new in C
        /// are raised.
        /// </summary>
        public void OnPropertyChanged(Int32 level = 128)
        {
            IEnumerable<String> allProperties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Select((PropertyInfo p)  => p.Name);
            Type baseType = GetType().BaseType;
            Type prev = baseType;
            while (baseType != null && level-- > 0 && baseType != typeof(object))
            {
                prev = baseType;
                baseType = baseType.BaseType;
            }

            if (prev != null)
            {
                IEnumerable<String> basesProperties = prev.GetProperties(BindingFlags.Instance | BindingFlags.Public).Select((PropertyInfo p) => p.Name);
                // Except also drops duplicate names, so each name is raised at most once.
                IEnumerable<String> unique = allProperties.Except(basesProperties);

                foreach (string proper in unique)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs(proper));
                }
            }
            else
            {
                foreach (string item in allProperties)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs(item));
                }
            }
        }
        /// <summary>
        /// Verifies the name of the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [DebuggerStepThrough]
        [Conditional("DEBUG")]
        public void VerifyPropertyName(String propertyName)
        {
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this)[propertyName];
        }

        public virtual Object Clone()
        {
            // The copy is made through binary serialisation. Because the events are NonSerialized,
            // the clone starts with no subscribers, while the enabled and disposed state are
            // carried over.
            return ObservableObjectBase.MakeDeepCopy(this, null);
        }
        protected static T MakeDeepCopy<T>(T objectToCopy, IFormatter useFormatter = null) where T : class
        {
            T obj;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                IFormatter binaryFormatter = useFormatter ?? new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, objectToCopy);
                // Rewinds the stream, so deserialisation reads from the start of what was just
                // written.
                memoryStream.Position = 0;
                // The as cast gives null instead of throwing when the deserialised object is not a
                // T.
                obj = binaryFormatter.Deserialize(memoryStream) as T;
            }
            return obj;
        }

        protected static T MakeShallowCopy<T>(T objectToCopy) where T : ObservableObjectBase
        {
            // MemberwiseClone copies field values, so reference fields and the event delegate
            // fields are shared with the original, unlike in the deep copy.
            return objectToCopy.MemberwiseClone() as T;
        }

        public void UnsubscribePropertyChangedEventhandlers()
        {
            if (PropertyChanged != null)
            {
                // GetInvocationList returns a separate array, so removing handlers while looping
                // over it does not disturb the loop.
                foreach (var d in PropertyChanged.GetInvocationList())
                {
                    PropertyChanged -= (PropertyChangedEventHandler)d;
                }
            }
        }

        #endregion Operations

        #region Events

        [field: NonSerialized]
        public event EventHandler EnabledChanged;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;


        private Boolean enabled = true;

        private void OnEnabledChanged()
        {
            if (EnabledChanged != null)
                EnabledChanged(this, System.EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only records the disposal. Repeated calls leave the flag set and do nothing else.
        /// </summary>
        protected virtual void Dispose(Boolean bDisposing)
        {
            if (!Disposed)
            {
                Disposed = true;
            }
        }

        #endregion
    }
}
