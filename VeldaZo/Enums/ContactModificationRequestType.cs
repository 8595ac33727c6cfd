/*
 * Kinds of contact modification request, with None as the zero value.
 */
namespace VeldaZo.Enums
{
    public enum ContactModificationRequestType
    {
        None = 0,
        Modification,
        New,
    }
}
