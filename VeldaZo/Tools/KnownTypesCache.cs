using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace VeldaZo.Tools
{
    /// <summary>
    /// Known types of the service contracts: every data contract class of this assembly, so a
    /// derived object may travel where its base class is declared.
    /// </summary>
    public static class KnownTypesCache
    {
        private static readonly Lazy<Type[]> _knownTypes = new Lazy<Type[]>(
            () => typeof(KnownTypesCache).Assembly.GetTypes()
                                         .Where(t => t.IsClass && !t.IsGenericTypeDefinition && t.IsDefined(typeof(DataContractAttribute), false))
                                         .ToArray());

        public static IEnumerable<Type> GetKnownTypes(ICustomAttributeProvider provider)
        {
            return _knownTypes.Value;
        }
    }
}
