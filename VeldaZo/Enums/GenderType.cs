/*
 * Gender values with None = 0 as the default.
 */
namespace VeldaZo.Enums
{
    public enum GenderType
    {
        None = 0,
        Male,    
        Female,
    }
}
