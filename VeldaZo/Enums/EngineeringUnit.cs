namespace VeldaZo.Enums
{
    /// <summary>
    /// Unit of a standard engineering property row; Unset = 0 means the row has no unit.
    /// </summary>
    public enum EngineeringUnit
    {
        Unset = 0,
    }
}
