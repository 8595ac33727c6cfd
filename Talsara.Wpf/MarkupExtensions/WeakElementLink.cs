using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Talsara.Wpf.MarkupExtensions
{
    /// <summary>
    /// Links one target element and property to a <see cref="CustomBinding"/>. The element is held
    /// weakly, so the link never keeps a screen alive; the binding drops expired links.
    /// </summary>
    public abstract class WeakElementLink : IDisposable
    {
        private readonly WeakReference element;
        private CustomBinding parent;
        private bool watching;
        private bool disposed;

        protected WeakElementLink(object element, object property)
        {
            this.element = new WeakReference(element);
            Property = property;
        }

        /// <summary>
        /// The binding this link belongs to. Setting it starts watching the element's data context
        /// unless the binding is OneTime.
        /// </summary>
        public CustomBinding Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                if (parent != null && parent.Mode != BindingMode.OneTime)
                    StartWatchingForDataContextChangedEvents();
            }
        }

        /// <summary>
        /// The target element, or null once it has been collected.
        /// </summary>
        public object Element
        {
            get { return element.Target; }
        }

        /// <summary>
        /// The target property: a DependencyProperty or a PropertyInfo.
        /// </summary>
        public object Property { get; private set; }

        public bool IsExpired
        {
            get { return !element.IsAlive; }
        }

        /// <summary>
        /// Computes the value for the target property.
        /// </summary>
        public abstract object ProvideValue();

        /// <summary>
        /// The provided value, run through the binding's Converter when one is set.
        /// </summary>
        internal object ProvideConvertedValue()
        {
            var value = ProvideValue();
            var converter = parent == null ? null : parent.Converter;
            if (converter == null)
                return value;

            var dependencyProperty = Property as DependencyProperty;
            var propertyInfo = Property as PropertyInfo;
            var targetType = dependencyProperty != null ? dependencyProperty.PropertyType : propertyInfo != null ? propertyInfo.PropertyType : typeof(object);
            return converter.Convert(value, targetType, null, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Provides the value again and writes it to the target, on the element's thread.
        /// </summary>
        public void UpdateValue()
        {
            var target = Element;
            if (target == null || disposed)
                return;

            var dependencyObject = target as DependencyObject;
            if (dependencyObject != null && !dependencyObject.CheckAccess())
            {
                dependencyObject.Dispatcher.BeginInvoke(new Action(UpdateValue));
                return;
            }

            var value = ProvideConvertedValue();
            var dependencyProperty = Property as DependencyProperty;
            if (dependencyProperty != null && dependencyObject != null)
            {
                dependencyObject.SetValue(dependencyProperty, value);
                return;
            }

            var propertyInfo = Property as PropertyInfo;
            if (propertyInfo != null)
                propertyInfo.SetValue(target, value, null);
        }

        public void StartWatchingForDataContextChangedEvents()
        {
            if (watching)
                return;

            var frameworkElement = Element as FrameworkElement;
            var frameworkContentElement = Element as FrameworkContentElement;
            if (frameworkElement != null)
                frameworkElement.DataContextChanged += OnDataContextChanged;
            else if (frameworkContentElement != null)
                frameworkContentElement.DataContextChanged += OnDataContextChanged;
            else
                return;

            watching = true;
        }

        public void StopWatchingForDataContextChangedEvents()
        {
            if (!watching)
                return;

            var frameworkElement = Element as FrameworkElement;
            var frameworkContentElement = Element as FrameworkContentElement;
            if (frameworkElement != null)
                frameworkElement.DataContextChanged -= OnDataContextChanged;
            if (frameworkContentElement != null)
                frameworkContentElement.DataContextChanged -= OnDataContextChanged;

            watching = false;
        }

        /// <summary>
        /// The element's data context, followed along the binding's Path when one is set.
        /// </summary>
        protected object GetDataContextBehindPath()
        {
            var frameworkElement = Element as FrameworkElement;
            var frameworkContentElement = Element as FrameworkContentElement;
            var value = frameworkElement != null ? frameworkElement.DataContext : frameworkContentElement != null ? frameworkContentElement.DataContext : null;

            var path = parent == null || parent.Path == null ? null : parent.Path.Path;
            if (string.IsNullOrEmpty(path) || path == ".")
                return value;

            foreach (var name in path.Split('.'))
            {
                if (value == null)
                    return null;
                var property = TypeDescriptor.GetProperties(value)[name];
                if (property == null)
                    return null;
                value = property.GetValue(value);
            }
            return value;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            StopWatchingForDataContextChangedEvents();
            disposed = true;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateValue();
        }
    }
}
