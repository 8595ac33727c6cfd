/*
 * Copy helpers for ObservableObject instances: a shallow member copy, or a deep copy made by
 * serializing through FlexibleSerializer.
 */
namespace Talsara.UI.Extensions
{
    public static class ObservableObjectExtensions
    {
        public static T MakeShallowCopy<T>(this T objectToCopy) where T : ObservableObject
        {
            // The as cast gives null if the clone is not a T.
            return objectToCopy.AccessMemberwiseClone() as T;
        }

        public static T MakeDeepCopy<T>(this T objectToCopy, Talsara.Serialization.SerializerType type =
                                                   Talsara.Serialization.SerializerType.DataContract) where T : ObservableObject
        {
            return Talsara.Serialization.FlexibleSerializer.DeepCopy<T>(objectToCopy, type);
        }
    }
}
