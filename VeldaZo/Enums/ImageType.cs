/*
 * Image categories with None = 0 as the default.
 */
namespace VeldaZo.Enums
{
    public enum ImageType
    {
        None = 0,
        Other,
        Epd,
        Pcr,
        Companylogo,
        EpdPreview,
    }
}
