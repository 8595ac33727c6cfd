namespace Talsara.Units
{
    /// <summary>
    /// Marks types, which can consume units (i.e. convert them)
    /// </summary>
    public interface IUnitConsumer
    {
        /// <summary>
        /// The unit which the type asks for
        /// </summary>
        Unit Unit { get; }
    }
}
