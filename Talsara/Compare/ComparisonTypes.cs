using System;

namespace Talsara.Compare
{
    /// <summary>
    /// Options of a comparison (see ICompareLogic).
    /// </summary>
    public class ComparisonConfig
    {
    }

    /// <summary>
    /// Outcome of a comparison (see ICompareLogic).
    /// </summary>
    public class ComparisonResult
    {
    }

    /// <summary>
    /// One difference found by a comparison (see ISingleFileReport).
    /// </summary>
    public class Difference
    {
    }

    /// <summary>
    /// Marks a property that comparisons leave out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ComparerIgnorePropertyAttribute : Attribute
    {
    }
}
