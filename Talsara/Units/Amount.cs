using System;
using System.Globalization;

namespace Talsara.Units
{
    /// <summary>
    /// A value in a unit, e.g. 2.5 kilogram.
    /// </summary>
    [Serializable]
    public sealed class Amount
    {
        public Amount(double value, Unit unit)
        {
            if (unit == null) throw new ArgumentNullException("unit");
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// The unit is looked up by name or symbol in the UnitManager.
        /// </summary>
        public Amount(double value, string unitName)
            : this(value, UnitManager.GetUnitByName(unitName))
        {
        }

        public double Value { get; private set; }

        public Unit Unit { get; private set; }

        public Amount ConvertedTo(string unitName)
        {
            return ConvertedTo(UnitManager.GetUnitByName(unitName));
        }

        /// <summary>
        /// Throws InvalidOperationException for a unit of another quantity.
        /// </summary>
        public Amount ConvertedTo(Unit unit)
        {
            if (unit.Quantity != Unit.Quantity)
                throw new InvalidOperationException(string.Format("{0} cannot be converted to {1}", Unit.Name, unit.Name));
            return new Amount(Value * Unit.Factor / unit.Factor, unit);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0} {1}", Value, Unit);
        }
    }
}
