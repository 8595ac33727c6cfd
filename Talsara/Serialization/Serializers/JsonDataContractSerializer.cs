/*
 * Serializes to JSON with DataContractJsonSerializer, creating a new serializer per call and
 * passing AdditionalTypes as its known types.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using Talsara.Serialization.Base;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// JSON through the DataContractJsonSerializer, knowing the additional types.
    /// </summary>
    public sealed class JsonDataContractSerializer : SerializerBase, ITypedSerializer
    {
        public Type[] AdditionalTypes { get; set; }

        public override void Serialize<T>(Stream stream, T dataObject)
        {
            // The root contract is the object's runtime type, so reading it back needs that same
            // type passed to Deserialize.
            new DataContractJsonSerializer(dataObject.GetType(), AdditionalTypes).WriteObject(stream, dataObject);
        }

        public override object Deserialize(Stream stream, Type type)
        {
            return new DataContractJsonSerializer(type, AdditionalTypes).ReadObject(stream);
        }
    }
}
