/*
 * Row kinds, where DataRow is the zero and default value.
 */
namespace VeldaZo.Enums
{
    public enum RowType
    {
        DataRow = 0,
        FreeRow,
        StandardEngineeringProperty,
    }
}
