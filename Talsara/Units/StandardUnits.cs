/*
 * Declares mass and length units as public static fields; each factor is the unit's size in
 * kilogram or meter.
 */
namespace Talsara.Units
{
    /// <summary>
    /// The units the application converts between; registered by UnitManager.RegisterByAssembly.
    /// </summary>
    public static class StandardUnits
    {
        public static readonly Unit Kilogram = new Unit("kilogram", "kg", "mass", 1.0);
        /// <summary>
        /// For example 10 lb converts to 10 × 0.45359237 / 1.0 = 4.5359237 kg.
        /// </summary>
        public static readonly Unit Pound = new Unit("pound", "lb", "mass", 0.45359237);
        public static readonly Unit Meter = new Unit("meter", "m", "length", 1.0);
        public static readonly Unit Inch = new Unit("inch", "in", "length", 0.0254);
        public static readonly Unit Foot = new Unit("foot", "ft", "length", 0.3048);
    }
}
