/*
 * Keeps one view model per concrete type in a static dictionary shared by all subclasses, creating
 * it on first request through its parameterless constructor, which may be non-public. Both lookup
 * methods test the dictionary without locking, then test again under the lock before creating and
 * storing an instance. The Instance property returns the cached object for the caller's runtime
 * type.
 */
using Talsara.Wpf;
using System;
using System.Collections.Generic;

namespace Talsara.UI
{
    public abstract class SingletonViewModel : ViewModelBase
    {
        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Keyed by exact runtime type, so a subclass and its base each get their own entry.
        /// </summary>
        private static volatile Dictionary<Type, SingletonViewModel> _dictionary = new Dictionary<Type, SingletonViewModel>();

        public static T GetInstance<T>() where T : SingletonViewModel
        {
            if (!_dictionary.ContainsKey(typeof(T)))
            {
                lock (_syncRoot)
                {
                    if (!_dictionary.ContainsKey(typeof(T)))
                    {
                        // Passing true lets a private or protected parameterless constructor be
                        // used; a type without one makes CreateInstance throw.
                        T instance = (T)Activator.CreateInstance(typeof(T), true);
                        _dictionary[typeof(T)] = instance;
                    }
                }
            }

            return (T)_dictionary[typeof(T)];
        }
        /// <summary>
        /// Shares the dictionary with GetInstance&lt;T&gt;, so both forms return the same object
        /// for the same type.
        /// </summary>
        public static object GetInstance(Type type)
        {
            if (!_dictionary.ContainsKey(type))
            {
                lock (_syncRoot)
                {
                    if (!_dictionary.ContainsKey(type))
                    {
                        // A type not derived from SingletonViewModel is constructed first, then
                        // fails this cast with InvalidCastException.
                        SingletonViewModel instance = (SingletonViewModel)Activator.CreateInstance(type, true);
                        _dictionary[type] = instance;
                    }
                }
            }

            return _dictionary[type];
        }

        public SingletonViewModel Instance
        {
            get
            {
                Type type = this.GetType();
                return GetInstance(type) as SingletonViewModel;
            }
        }

        protected SingletonViewModel()
        {
        }
    }
}
