using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talsara.Units
{
    /// <summary>
    /// Knows the units registered by name and symbol.
    /// </summary>
    public static class UnitManager
    {
        private static readonly object _lockObject = new object();
        private static readonly Dictionary<string, Unit> _units = new Dictionary<string, Unit>();

        /// <summary>
        /// Registers the units held in public static fields of the assembly's types (such as
        /// StandardUnits).
        /// </summary>
        public static void RegisterByAssembly(Assembly assembly)
        {
            var units = assembly.GetTypes()
                                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                                .Where(f => f.FieldType == typeof(Unit))
                                .Select(f => (Unit)f.GetValue(null));
            foreach (var unit in units)
            {
                RegisterUnit(unit);
            }
        }

        private static void RegisterUnit(Unit unit)
        {
            lock (_lockObject)
            {
                _units[unit.Name] = unit;
                _units[unit.Symbol] = unit;
            }
        }

        /// <summary>
        /// Throws ArgumentException for a name that is not registered.
        /// </summary>
        public static Unit GetUnitByName(string name)
        {
            lock (_lockObject)
            {
                Unit unit;
                if (name == null || !_units.TryGetValue(name, out unit))
                    throw new ArgumentException(string.Format("Unknown unit '{0}'", name), "name");
                return unit;
            }
        }
    }
}
