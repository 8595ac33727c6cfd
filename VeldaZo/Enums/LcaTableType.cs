/*
 * LCA table kinds, with None = 0 as the default.
 */
namespace VeldaZo.Enums
{
    public enum LcaTableType
    {
        None = 0,
        EnvironmentalImpact,
        ResourceUse,
        OutputFlowsAndWasteCategories,
    }
}
