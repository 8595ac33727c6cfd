using Talsara.Serialization;

namespace VeldaZo.Tools
{
    public static class DeepCopyExtensions
    {
        /// <summary>
        /// A copy sharing no object with the original, made by a DataContract round trip; works
        /// on single objects and on lists.
        /// </summary>
        public static T DeepCopy<T>(this T obj) where T : class
        {
            return FlexibleSerializer.DeepCopy(obj);
        }
    }
}
