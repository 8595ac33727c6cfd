namespace Talsara.Compare
{
    /// <summary>
    /// Comparison methods and settings
    /// </summary>
    public interface ICompareLogic
    {
        /// <summary>
        /// Manage options of the comparison.
        /// </summary>
        ComparisonConfig Config { get; set; }

        /// <summary>
        /// Compare two objects for equal properties and fields.
        /// </summary>
        /// <param name="object1">First object</param>
        /// <param name="object2">Second object</param>
        /// <returns>Results of comparison.</returns>
        ComparisonResult Compare(object object1, object object2);

        /// <summary>
        /// Clear comparison cache
        /// </summary>
        void ClearCache();
    }
}
