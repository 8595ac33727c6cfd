/*
 * Base class for objects that report validation errors through IDataErrorInfo, passing the checks
 * to DataErrorInfo. It can also copy itself and convert to and from data-contract XML. Static
 * helpers measure an object's size by binary-serializing it and format that size with units that
 * step by 1024.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Talsara.Compare;
using Talsara.Serialization;

namespace Talsara.Validation
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class DataObject : IDataErrorInfo
    {
        [IgnoreDataMember]
        [ComparerIgnoreProperty]
        public virtual string Error
        {
            // IgnoreDataMember keeps this computed text out of the serialized data.
            get { return DataErrorInfo.GetError(this); }
        }

        [ComparerIgnoreProperty]
        public virtual string this[string propertyName]
        {
            get { return DataErrorInfo.GetErrorForProperty(this, propertyName); }
        }

        public virtual bool HasPropertyName(String propertyName)
        {
            // GetDeclaredProperty finds only properties declared on the runtime type itself. On a
            // LocalizationPoco, for example, it finds Key but not Id, which DtoBase declares.
            return this.GetType().GetTypeInfo().GetDeclaredProperty(propertyName) != null;
        }

        public virtual bool IsValid()
        {
            // An object is valid when the combined error text is null or empty.
            return String.IsNullOrEmpty(Error);
        }

        public T MakeShallowCopy<T>() where T : DataObject
        {
            // MemberwiseClone copies each field one to one, so reference fields such as lists are
            // shared with the original. The cast throws InvalidCastException if T is neither the
            // object's type nor one of its base types.
            var shallowCopy = MemberwiseClone();

            return (T)shallowCopy;
        }

        public static string Serialize(object obj, IEnumerable<Type> knownTypes = null)
        {
            var bytes = FlexibleSerializer.Serialize(obj, SerializerType.DataContract, knownTypes == null ? null : knownTypes.ToArray());
            // The bytes are decoded as UTF-8, and Deserialize encodes the text back with UTF-8, so
            // the text can be passed back in to deserialize.
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }


        public static T Deserialize<T>(string xml, IEnumerable<Type> knownTypes = null)
            where T : DataObject
        {
            var bytes = Encoding.UTF8.GetBytes(xml);
            return FlexibleSerializer.Deserialize<T>(bytes, SerializerType.DataContract, knownTypes == null ? null : knownTypes.ToArray());
        }

        public static long GetObjectSize(object testObject)
        {
            var bf = new BinaryFormatter();

            using (var ms = new MemoryStream())
            {
                // BinaryFormatter throws SerializationException unless every object in the graph
                // is marked Serializable. The measured size includes the formatter's type metadata
                // as well as the data.
                bf.Serialize(ms, testObject);

                var Array = ms.ToArray();

                return Array.LongLength;
            }
        }

        public static string GetFriedlyObjectSize(object testObject)

        {
            double byteCount = GetObjectSize(testObject);

            int i;

            // The value is divided by 1024 until it is no more than 1024, or until eight divisions
            // are done. Example: 1536 bytes is divided once to 1.5 and shown as "1.5 kB", while
            // exactly 1024 bytes stays "1024 B" because the test is strictly greater than. The
            // number is formatted with the current culture.
            for (i = 0; byteCount > 1024 && i < 8; i++)
            {
                byteCount /= 1024;
                
            }
            

            switch (i)
            {
                case 0:
                    return String.Format("{0} B", byteCount);

                case 1:
                    return String.Format("{0} kB", byteCount);

                case 2:
                    return String.Format("{0} MB", byteCount);

                case 3:
                    return String.Format("{0} GB", byteCount);

                case 4:
                    return String.Format("{0} TB", byteCount);

                case 5:
                    return String.Format("{0} PB", byteCount);

                case 6:
                    return String.Format("{0} EB", byteCount);

                case 7:
                    return String.Format("{0} ZB", byteCount);

                // The loop stops after eight divisions, so i equal to 8 ends up here as YB.
                default:
                    return String.Format("{0} YB", byteCount);

            }
        }
    }
}
