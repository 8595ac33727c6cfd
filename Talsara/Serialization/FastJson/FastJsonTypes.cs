namespace Talsara.Reflection
{
    /// <summary>
    /// Reads a member of an object (see FastJson getset).
    /// </summary>
    internal delegate object GenericGetter(object obj);

    /// <summary>
    /// Writes a member of an object and returns the object (see FastJson getset).
    /// </summary>
    internal delegate object GenericSetter(object target, object value);
}

namespace Talsara.Serialization.FastJson
{
    /// <summary>
    /// Kind of member described by myPropInfo.
    /// </summary>
    internal enum MyPropInfoType
    {
    }
}
