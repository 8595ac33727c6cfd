using System;

namespace Talsara.Units
{
    /// <summary>
    /// A unit of measure. Units of the same quantity (mass, length...) convert into each other
    /// through their factor to the quantity's base unit.
    /// </summary>
    [Serializable]
    public sealed class Unit
    {
        public Unit(string name, string symbol, string quantity, double factor)
        {
            Name = name;
            Symbol = symbol;
            Quantity = quantity;
            Factor = factor;
        }

        public string Name { get; private set; }

        public string Symbol { get; private set; }

        public string Quantity { get; private set; }

        /// <summary>
        /// How many base units one of this unit is.
        /// </summary>
        public double Factor { get; private set; }

        public override string ToString()
        {
            return Symbol;
        }
    }
}
