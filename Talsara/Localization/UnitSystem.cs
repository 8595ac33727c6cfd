namespace Talsara.Localization
{
    /// <summary>
    /// The unit system
    /// </summary>
    public enum UnitSystem
    {
        /// <summary>
        /// The metric unit
        /// </summary>
        Metric = 0,

        /// <summary>
        /// The imperial unit
        /// </summary>
        Imperial = 1
    }
}
