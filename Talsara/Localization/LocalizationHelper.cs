/*
 * Looks up localized strings in a resource dictionary type that is found by name inside an
 * assembly, and keeps a current culture together with a change event. The first lookup for an
 * assembly key loads the assembly, finds the dictionary type and caches a ResourceManager for it
 * under the lock; later lookups reuse that manager. The overloads turn a property expression or an
 * enum value into a key, and use CurrentCulture when no culture is passed. Setting CurrentCulture
 * only raises LocalizationChanged; it does not change the thread's culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Resources;
using Talsara.EventArgs;
using Talsara.Reflection;

namespace Talsara.Localization
{
    public static class LocalizationHelper
    {
        private const string DEFAULT_DICTIONARY = "Resources";
        /// <summary>
        /// This is a marker key, not a real assembly name. It selects AssemblyName, or the entry
        /// assembly when AssemblyName is blank, and it is also the cache key for that choice.
        /// Changing AssemblyName after the first successful lookup therefore does not replace the
        /// cached manager.
        /// </summary>
        private const string DEFAULT_ASSEMBLY = "DEFAULT_ASSEMBLY";
        private static readonly object _lockObject = new object();
        private static event EventHandler<ObjectEventArgs<CultureInfo>> _localizationChanged;

        /// <summary>
        /// The culture stays invariant until a caller sets CurrentCulture.
        /// </summary>
        private static CultureInfo _currentCulture = CultureInfo.InvariantCulture;

        private static readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

        public static event EventHandler<ObjectEventArgs<CultureInfo>> LocalizationChanged
        {
            add
            {
                // A handler that is already subscribed is not added again, so each delegate runs
                // at most once per change.
                if ((_localizationChanged == null) ||
                    (!_localizationChanged.GetInvocationList().Contains(value)))
                {
                    _localizationChanged += value;
                }
            }
            remove
            {
                _localizationChanged -= value;
            }
        }

        public static string AssemblyName { get; set; }
        public static CultureInfo CurrentCulture
        {
            get { return _currentCulture; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Setting a culture equal to the current one does nothing and raises no event.
                if (Equals(_currentCulture, value))
                    return;

                _currentCulture = value;

                if (_localizationChanged != null)
                {
                    // The sender is null because the class is static and has no instance to pass.
                    _localizationChanged(null, new ObjectEventArgs<CultureInfo>(value));
                }
            }
        }

        public static string DictionaryName { get; set; }

        public static string GetLocalizedString<T>(Expression<Func<T>> keyExpresssion)
        {
            var key = PropertySupport.ExtractPropertyName(keyExpresssion);
            return GetLocalizedString(key);
        }
        public static string GetLocalizedString<T>(Expression<Func<T>> keyExpresssion, CultureInfo culture)
        {
            var key = PropertySupport.ExtractPropertyName(keyExpresssion);
            return GetLocalizedString(key, culture);
        }

        /// <summary>
        /// Because this is an extension on string, a key can be translated inline, for example
        /// "Title".GetLocalizedString(), using the current culture.
        /// </summary>
        public static string GetLocalizedString(this string key)
        {
            return GetLocalizedString(key, CurrentCulture, DEFAULT_ASSEMBLY);
        }
        public static string GetLocalizedString(string key, CultureInfo culture, string assemblyName = DEFAULT_ASSEMBLY)
        {
            ResourceManager manager = null;

            lock (_lockObject)
            {
                if (!_managers.TryGetValue(assemblyName, out manager))
                {
                    Assembly assembly;

                    if (assemblyName == DEFAULT_ASSEMBLY)
                    {
                        // Example: with AssemblyName set to "MyApp.Resources" that assembly is
                        // loaded; when AssemblyName is null or whitespace, the entry assembly is
                        // used.
                        assembly = String.IsNullOrWhiteSpace(AssemblyName)
                            ? Assembly.GetEntryAssembly()
                            : Assembly.Load(AssemblyName);
                    }
                    else
                    {
                        assembly = Assembly.Load(assemblyName);
                    }

                    var allTypes = assembly.GetTypes().OrderBy(t => t.Name).ToArray();
                    // A full-name match wins. Otherwise the first short-name match in name order
                    // is used, so with DictionaryName null a type named Resources in any namespace
                    // is picked.
                    var dict =
                        allTypes.FirstOrDefault(
                        t => t.FullName == (DictionaryName ?? DEFAULT_DICTIONARY))
                        ??
                        allTypes.FirstOrDefault(
                        t => t.Name == (DictionaryName ?? DEFAULT_DICTIONARY));

                    if (dict != null)
                    {
                        manager = new ResourceManager(dict);
                        _managers.Add(assemblyName, manager);
                    }
                    else
                    {
                        // Nothing is cached when the lookup fails, so the next call for this
                        // assembly key searches again, and this call returns null.
                        Console.WriteLine("Initialisieren von ResourceManager fehlgeschlagen!");
                    }

                }
            }

            if (manager != null)
            {
                // ResourceManager falls back through parent cultures to the neutral resources and
                // returns null when no resource set holds the key.
                return manager.GetString(key, culture);
            }

            return null;
        }

        public static string TranslateEnumMember(object enumMember, CultureInfo culture = null)
        {
            if (enumMember == null)
            {
                // A null value returns the literal "<null>" without any lookup.
                return "<null>";
            }
            var enumType = enumMember.GetType().Name;
            var value = enumMember.ToString();
            // Example: the value Red of an enum named Color gives the key "Color_Red". The enum's
            // namespace is not part of the key.
            var key = string.Format("{0}_{1}", enumType, value);

            if (culture != null)
            {
                return GetLocalizedString(key, culture);
            }
            return GetLocalizedString(key);
        }
    }
}
