/*
 * Kinds of document bookmark, numbered from Text = 0 upward.
 */
namespace VeldaZo.Enums
{
    public enum BookmarkType
    {
        Text,
        LCA,
        Template,
        MergeField,
        LCASystemBoundaryTable,
        LCAValueTable,
        StandardTable,
    }
}
