using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using Talsara.Reflection;
using Ninject.Infrastructure.Language;

namespace Talsara.UI
{
    /// <summary>
    /// Abstract base class that provides the basic properties and methods of classes bindable to controls from WPF.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    [CLSCompliant(true)]
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Talsara.UI.ObservableObject"/> class.
        /// </summary>
        protected ObservableObject()
        {
            // Captured on the constructing thread, usually the UI thread. Notifications are later
            // marshalled back to it. It is null when the object is built on a thread without a
            // context.
            this.synchronizationContext = SynchronizationContext.Current;
        }

        #endregion ctor

        #region Properties

        /// <summary>
        /// Determines if any object that uses this base class and operates with threads
        /// is supposed to do something.
        /// </summary>
        [DataMember]
        public bool Disabled
        {
            get
            {
                return disabled;
            }
            private set
            {
                // An unchanged value raises nothing, so repeatedly setting Enabled to the same
                // value does not cause notification storms.
                if (disabled == value) return;

                disabled = value;
                // Both Disabled and Enabled are raised because Enabled is derived from Disabled
                // and bindings may watch either one.
                OnPropertyChanged(() => Disabled);
                OnPropertyChanged(() => Enabled);
                // Runs after the property notices, so EnabledChanged handlers see the new value.
                OnEnabledChanged();
            }
        }

        /// <summary>
        /// Determines if this <see cref="Talsara.UI.ObservableObject"/> has been disposed.
        /// </summary>
        public bool Disposed
        {
            get;
            private set;
        }

        /// <summary>
        /// Determines if any object that uses this base class and operates with threads
        /// is supposed to do something.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return !Disabled;
            }
            set
            {
                Disabled = !value;
            }
        }

        #endregion Properties

        #region Events

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // After disposal, new PropertyChanged handlers are silently dropped, unlike
                // EnabledChanged, which throws.
                if (Disposed) return;
                // Only accept the handler if it is not subscribed yet.
                if (propertyChanged == null || !propertyChanged.GetInvocationList().Contains(value))
                {
                    propertyChanged += value;
                }
            }
            remove
            {
                propertyChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when Enabled property has been changed.
        /// </summary>
        public event EventHandler EnabledChanged
        {
            add
            {
                // Subscribing after disposal is an error here, in contrast to PropertyChanged,
                // which silently ignores it.
                if (Disposed) throw new ObjectDisposedException("Object has been disposed!");

                // Only accept the handler if it is not subscribed yet.
                if (enabledChanged == null || !enabledChanged.GetInvocationList().Contains(value))
                {
                    enabledChanged += value;
                }
            }

            remove
            {
                enabledChanged -= value;
            }
        }

        #endregion Events

        #region Methods

        /// <summary>
        /// Clones the object.
        /// WARNING!
        /// This method only performs a shallow copy and might cause unknown effects inside the application.
        /// For a deep copy use extension method MakeCopy.
        /// </summary>
        /// <returns>Returns a shallow copy of the object.</returns>
        internal object AccessMemberwiseClone()
        {
            // Copies field references only. Dictionaries, the captured context and the delegates
            // end up shared with the copy.
            return MemberwiseClone();
        }

        /// <summary>
        /// Unsubscribes all event handlers.
        /// </summary>
        private void UnsubscribePropertyChangedEventhandlers()
        {
            if (propertyChanged != null)
            {
                // Iterates a snapshot array, so removing handlers inside the loop does not disturb
                // the enumeration.
                foreach (var handler in propertyChanged.GetInvocationList())
                {
                    // Goes through the public remove accessor, so each handler is detached the
                    // same way an external caller would detach it.
                    PropertyChanged -= (PropertyChangedEventHandler)handler;
                }
            }
        }

        #endregion Methods

        #region Methods Virtual

        /// <summary>
        /// Disposes the specified dispose managed.
        /// </summary>
        /// <param name="disposeManaged">if set to <c>true</c> [dispose managed].</param>
        protected virtual void Dispose(bool disposeManaged)
        {
            // Makes Dispose idempotent; a second call does nothing.
            if (Disposed) return;

            if (disposeManaged)
            {
                // Do cleanup
                UnsubscribePropertyChangedEventhandlers();
                // Dropping the context means any notification raised after this point would run
                // synchronously, but the Disposed checks stop them first.
                this.synchronizationContext = null;
            }

            // Set last, so derived overrides that call base after their own cleanup still see
            // Disposed as false during that cleanup.
            Disposed = true;
        }

        #endregion Methods Virtual

        #region Event Trigger

        /// <summary>
        /// Raises the PropertyChanged notification of a property, but using an object based on the expression pointing to a property.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="propertyExpresssion">Simple expression using a Lambda.</param>
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpresssion)
        {
            // Disposed objects raise nothing; this avoids calling handlers that were just
            // unsubscribed.
            if (Disposed) return;

            var propertyName = PropertySupport.ExtractPropertyName(propertyExpresssion);
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// This method is used inside properties in conjunction with <see cref="System.Runtime.CompilerServices.CallerMemberNameAttribute"/>. This "magically" passes the string parameter to the method.
        /// <example>
        /// This is the usage inside a string property service Name with a backing field name returnTypeName.
        /// <code>
        /// public string Name
        /// {
        ///     get { return returnTypeName; }
        ///     set
        ///     {
        ///         if (returnTypeName == value) return;
        ///         returnTypeName = value;
        ///         OnPropertyChanged();
        ///     }
        /// }
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="propertyName">Name of the property. This parameter is optional.</param>
        [Obsolete("Der Magic-String sollte durch die Expression Variante ersetzt werden!")]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (Disposed) return;
            // With an empty name, which is what CallerMemberName yields outside a member, every
            // property is announced.
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                OnAllPropertiesChanged();
                return;
            }
            VerifyPropertyName(propertyName);
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the PropertyChanged notification of a property.
        /// </summary>
        /// <param name="e">Type of the property.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Virtual so derived classes can intercept or reshape notifications before they are
            // relayed.
            RelayPropertyChanged(this, e);
        }

        /// <summary>
        /// Relays the property changed to the using objects.
        /// Override this method to manipulate the releyaed data, i.e. if the using object requires compariable information.
        /// </summary>
        /// <param name="sender">Original sender of this PropertyChanged notification.</param>
        /// <param name="e">Original event args.</param>
        protected void RelayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Disposed) return;
            if (e == null) return;
            // With no subscribers, nothing is marshalled, which avoids posting empty work to the
            // UI thread.
            if (propertyChanged == null) return;

            // Without underlying synchronizationContext we cannot update our values in UI thread.
            if (synchronizationContext == null)
            {
                propertyChanged(sender, e);
            }
            else
            {
                // Only dispatches when the current thread differs from the captured one; otherwise
                // the handlers are called directly.
                PortableUiTools.InvokeAsyncIfRequired(synchronizationContext, () =>
                {
                    // Rechecked inside the deferred call because handlers may have been removed,
                    // for example by Dispose, before it runs.
                    if (propertyChanged != null)
                        propertyChanged(sender, e);
                });
            }
        }

        /// <summary>
        /// Raises the property changed notification for all properties. Use with care!
        /// </summary>
        /// <param name="level">This is an optional parameter which determines how many subclasses are taken into account. E.g. 0 for no subclasses, 1 for first deriving etc.</param>
        public void OnAllPropertiesChanged(int level = 128)
        {
            // all the properties that are public and have a public accessible getter. Those properties will be in this list.
            var currentObjectProperties = GetNotPrivateNonStaticProperties(GetType())
                .Select(p => p.Name);

            // The walk starts at the direct base. With level 0 the comparison is against the
            // direct base; with level 1 it is against the grandparent, and so on.
            var baseType = GetType().GetTypeInfo().BaseType;
            // The walk stops at object. Because object declares no properties, every property of
            // this type is then announced.
            while (baseType != null && level-- > 0 && baseType != typeof(object))
            {
                baseType = baseType.GetTypeInfo().BaseType;
            }
            if (baseType != null)
            {
                var subClassProperties = GetNotPrivateNonStaticProperties(baseType)
                    .Select(p => p.Name);
                // Calculate the difference, which will take all properties into account that are defined in this object.
                var diffProperties = currentObjectProperties.Except(subClassProperties);

                // Only properties that are declared below the chosen ancestor are raised.
                // Inherited ones that the ancestor already exposes are skipped.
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

        private static IEnumerable<PropertyInfo> GetNotPrivateNonStaticProperties(Type type)
        {
            // Static and private-getter properties are excluded because bindings cannot target
            // them per instance.
            return type.GetRuntimeProperties().Where(p => !p.IsPrivate() && p.CanRead && p.GetMethod != null && !p.GetMethod.IsStatic);
        }

        #endregion Event Trigger

        #region Notify Enabled State

        /// <summary>
        /// Unifies Enabledthread properties and events.
        /// </summary>
        private void OnEnabledChanged()
        {
            if (Disposed) return;
            // Copied to a local so that a concurrent unsubscribe cannot null the field between the
            // check and the call.
            var handler = enabledChanged;
            if (handler != null)
                handler(this, System.EventArgs.Empty);
        }

        #endregion Notify Enabled State

        /// <summary>
        /// Hook for verifying that this object has a public property with the specified name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void VerifyPropertyName(string propertyName)
        {
        }

        #region Fields

        /// <summary>
        /// Disabled is a DataMember, so its state travels through the property, while the backing
        /// field is excluded from binary serialization.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        private volatile bool disabled;

        [NonSerialized]
        [IgnoreDataMember]
        private EventHandler enabledChanged;

        [NonSerialized]
        [IgnoreDataMember]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// The context is tied to a thread and cannot be serialized; a deserialized or cloned copy
        /// starts with none and raises notifications synchronously.
        /// </summary>
        [NonSerialized]
        [IgnoreDataMember]
        private SynchronizationContext synchronizationContext;

        #endregion Fields
    }
}
