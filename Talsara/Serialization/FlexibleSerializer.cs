namespace Talsara.Serialization
{
    using Talsara.Serialization.Base;

    using Ninject;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using JsonSerializer = Talsara.Serialization.Serializers.JsonSerializer;

    public static class FlexibleSerializer
    {
        public static T DeepCopy<T>(T obj, SerializerType typeOfSerializer = SerializerType.DataContract, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            return serializer.DeepCopy(obj);
        }

        public static T DeepCopy<T>(T obj, SerializerBase serializer) where T : class
        {
            return serializer.DeepCopy(obj);
        }

        public static T Deserialize<T>(byte[] serial, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            return serializer.Deserialize<T>(serial);
        }

        public static T DeserializeFromString<T>(string serial, SerializerType typeOfSerializer, Encoding encoding = null, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            var bytes = (encoding ?? Encoding.UTF8).GetBytes(serial);
            return serializer.Deserialize<T>(bytes);
        }

        /// <summary>
        /// Exports the specified object to the specified file.
        /// 
        /// Uses the configured serializer.
        /// </summary>
        /// <typeparam name="T">The type of the object to store.</typeparam>
        /// <param name="obj">The object to save.</param>
        /// <param name="path">The path of the output file.</param>
        public static void ExportTo<T>(T obj, string path, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            serializer.ExportTo(obj, path);
        }

        /// <summary>
        /// Imports the object from the specified file.
        /// 
        /// Uses the configured serializer.
        /// </summary>
        /// <typeparam name="T">The type of object to import.</typeparam>
        /// <param name="path">The path of the input file.</param>
        /// <returns>The imported object.</returns>
        public static T ImportFrom<T>(string path, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            return serializer.ImportFrom<T>(path);
        }

        public static T ReadFromStream<T>(Stream stream, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            return serializer.Deserialize<T>(stream);
        }

        public static byte[] Serialize<T>(T obj, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            return serializer.Serialize(obj);
        }

        public static string SerializeAsString<T>(T obj, SerializerType typeOfSerializer, Encoding encoding = null, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            var bytes = serializer.Serialize(obj);
            return (encoding ?? Encoding.UTF8).GetString(bytes);
        }

        public static void WriteToStream<T>(T obj, Stream stream, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            var serializer = GetSerializer(typeOfSerializer, additionalTypes);
            serializer.Serialize(stream, obj);
        }

        public static Task<T> DeepCopyAsync<T>(T obj, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => DeepCopy(obj, typeOfSerializer, additionalTypes));
        }

        public static Task<T> DeserializeAsync<T>(byte[] serial, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => Deserialize<T>(serial, typeOfSerializer, additionalTypes));
        }

        /// <summary>
        /// Export the specified object to the specified file, but does not wait for it to end.
        /// 
        /// Uses the configured serializer.
        /// </summary>
        /// <typeparam name="T">The type of the object to store.</typeparam>
        /// <param name="obj">The object to export.</param>
        /// <param name="path">The path of the output file.</param>
        /// <returns>A task which represents the running export operation.</returns>
        public static Task ExportToAsync<T>(T obj, string path, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => ExportTo(obj, path, typeOfSerializer, additionalTypes));
        }

        public static Dictionary<string, Type> GetAllTypesInObjectTree(object obj, Dictionary<string, Type> knownTypes = null)
        {
            if (knownTypes == null)
            {
                knownTypes = new Dictionary<string, Type>();
            }

            var type = obj.GetType();

            if (TryAdd(type, knownTypes))
            {
                return knownTypes;
            }

            IEnumerable<PropertyInfo> propertyInfos = type.GetRuntimeProperties();

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                Type propertyType = propertyInfo.PropertyType;
                if (propertyInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                if (TryAdd(propertyInfo.PropertyType, knownTypes))
                {
                    continue;
                }

                foreach (Type generic in propertyType.GenericTypeArguments)
                {
                    TryAdd(generic, knownTypes);
                }

                object subObj = propertyInfo.GetValue(obj, null);
                var subEnumerable = subObj as IEnumerable;

                if (subEnumerable != null)
                {
                    foreach (object enumObj in subEnumerable.Cast<object>().Where(o => o != null))
                    {
                        GetAllTypesInObjectTree(enumObj, knownTypes);
                    }
                }
                else if (subObj != null)
                {
                    // The nested object's own type may have been added just above, which would
                    // stop the walk at once, so it is taken out and added back by the walk.
                    knownTypes.Remove(subObj.GetType().FullName);
                    GetAllTypesInObjectTree(subObj, knownTypes);
                }
            }

            return knownTypes;
        }

        /// <summary>
        /// Imports the object from the specified file, but does not wait for it to end.
        /// 
        /// Uses the configured serializer.
        /// </summary>
        /// <typeparam name="T">The type of object to import.</typeparam>
        /// <param name="path">The path of the input file.</param>
        /// <returns>A task which return the imported object and represents the running import operation.</returns>
        public static Task<T> ImportFromAsync<T>(string path, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => ImportFrom<T>(path, typeOfSerializer, additionalTypes));
        }

        /// <summary>
        /// Reads the serialize object from the specified stream, but does not wait for it to end.
        /// 
        /// The Stream is read from the current Position.
        /// 
        /// Uses the configured serializer.
        /// </summary>
        /// <typeparam name="T">The type of object to import.</typeparam>
        /// <param name="stream">The Stream from which read the serialize object.</param>
        public static Task<T> ReadFromStreamAsync<T>(Stream stream, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => ReadFromStream<T>(stream, typeOfSerializer, additionalTypes));
        }

        /// <summary>
        /// Write the serialized object to the specified stream, but does not wait for it to end.
        /// 
        /// The Stream is write from the current Position
        /// 
        /// Uses the configured serializer.
        /// </summary>
        /// <typeparam name="T">The type of the object to store.</typeparam>
        /// <param name="obj">The object to serialized.</param>
        /// <param name="stream">The Stream which contains the serialized object.</param>
        public static Task WriteToStreamAsync<T>(T obj, Stream stream, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => WriteToStream(obj, stream, typeOfSerializer, additionalTypes));
        }

        public static Task<byte[]> SerializeAsync<T>(T obj, SerializerType typeOfSerializer, params Type[] additionalTypes) where T : class
        {
            return Task.Factory.StartNew(() => Serialize(obj, typeOfSerializer, additionalTypes));
        }

        private static ISerializer GetSerializer(SerializerType typeOfSerializer, params Type[] additionalTypes)
        {
            ISerializer result;
            switch (typeOfSerializer)
            {
                case SerializerType.Binary:
                    result = Injection.Kernel.Get<Serializers.IBinarySerializer>();
                    break;
                case SerializerType.DataContract:
                    result = Injection.Kernel.Get<Serializers.IContractSerializer>();
                    break;
                case SerializerType.Xml:
                    result = new Serializers.XmlSerializer();
                    break;
                case SerializerType.Json:
                    result = new JsonSerializer();
                    break;
                case SerializerType.DataContractJson:
                    result = new Serializers.JsonDataContractSerializer();
                    break;
                case SerializerType.Xaml:
                    result = Injection.Kernel.Get<Serializers.IXamlSerializer>();
                    break;
                case SerializerType.FastJson:
                    result = new Serializers.FastJsonSerializer();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(string.Format("The serializer '{0}' is not defined!", typeOfSerializer));
            }

            var typedSerializer = result as ITypedSerializer;
            if (typedSerializer != null)
            {
                typedSerializer.AdditionalTypes = additionalTypes;
            }

            return result;
        }

        private static bool IsPrimitive(Type type)
        {
            if (typeof(int) == type)
            {
                return true;
            }

            if (typeof(string) == type)
            {
                return true;
            }

            if (typeof(double) == type)
            {
                return true;
            }

            if (typeof(bool) == type)
            {
                return true;
            }

            if (typeof(float) == type)
            {
                return true;
            }

            if (typeof(char) == type)
            {
                return true;
            }

            if (typeof(byte) == type)
            {
                return true;
            }

            if (typeof(IntPtr) == type)
            {
                return true;
            }

            if (typeof(UIntPtr) == type)
            {
                return true;
            }

            if (typeof(sbyte) == type)
            {
                return true;
            }

            if (typeof(uint) == type)
            {
                return true;
            }

            if (typeof(long) == type)
            {
                return true;
            }

            if (typeof(ushort) == type)
            {
                return true;
            }

            if (typeof(ulong) == type)
            {
                return true;
            }

            return false;
        }

        private static bool TryAdd(Type type, Dictionary<string, Type> dictionary)
        {
            if (IsPrimitive(type))
            {
                return true;
            }

            if (dictionary.ContainsKey(type.FullName))
            {
                return true;
            }

            dictionary.Add(type.FullName, type);

            return false;
        }
    }
}
