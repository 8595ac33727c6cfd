// Stand-in for AForge.NET's ObjectsOrder: the order in which a blob counter returns its blobs.
namespace AForge.Imaging
{
    public enum ObjectsOrder
    {
        None,

        /// <summary>
        /// Largest first (by pixel count).
        /// </summary>
        Size
    }
}
