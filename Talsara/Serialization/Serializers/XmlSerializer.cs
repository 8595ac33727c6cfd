/*
 * Serializes to XML with System.Xml.Serialization.XmlSerializer, built anew for each call from the
 * object's runtime type on writing and the requested type on reading.
 */
using System;
using System.IO;
using Talsara.Serialization.Base;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// XmlSerializer of the runtime type of the object, plus the additional types.
    /// </summary>
    public sealed class XmlSerializer : SerializerBase, ITypedSerializer
    {
        public Type[] AdditionalTypes { get; set; }

        public override void Serialize<T>(Stream stream, T dataObject)
        {
            CreateSerializer(dataObject.GetType()).Serialize(stream, dataObject);
        }

        public override object Deserialize(Stream stream, Type type)
        {
            return CreateSerializer(type).Deserialize(stream);
        }

        private System.Xml.Serialization.XmlSerializer CreateSerializer(Type type)
        {
            // Null AdditionalTypes is replaced by Type.EmptyTypes, so the extra-types constructor
            // gets an empty array instead of null.
            return new System.Xml.Serialization.XmlSerializer(type, AdditionalTypes ?? Type.EmptyTypes);
        }
    }
}
