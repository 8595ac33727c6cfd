/*
 * Roles a user can hold on an EPD, from None = 0.
 */
namespace VeldaZo.Enums
{
    public enum EpdRoleType
    {
        None = 0,
        ReadOnly,
        Editor,
        Administrator,
        ResponsiblePerson,
    }
}
