/*
 * Getters pairs a Name and LcName with a Reflection.GenericGetter. myPropInfo gathers the type
 * flags, generic type arguments, a getter and setter, and a MyPropInfoType for one member.
 * Serialize and Deserialize are delegates that turn an object into a string and back.
 */
using System;

namespace Talsara.Serialization.FastJson
{
    internal struct Getters
    {
        public string Name;
        public string LcName;
        public Reflection.GenericGetter Getter;
    }

    internal struct myPropInfo
    {
        public Type pt;
        public Type bt;
        public Reflection.GenericGetter getter;
        public Reflection.GenericSetter setter;
        public Type changeType;
        public bool IsClass;
        public bool IsValueType;
        public bool CanWrite;
        public bool IsGenericType;
        public bool IsStruct;
        public Type[] GenericTypes;
        public string Name;
        public MyPropInfoType Type;
    }

    internal delegate string Serialize(object data);
    internal delegate object Deserialize(string data);
}
