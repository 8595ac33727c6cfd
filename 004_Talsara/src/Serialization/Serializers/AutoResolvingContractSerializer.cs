using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Talsara.Serialization.Base;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// DataContractSerializer that writes types it does not know with their full and assembly
    /// names and resolves them again on reading, so no known types need declaring.
    /// </summary>
    public sealed class AutoResolvingContractSerializer : SerializerBase, IContractSerializer, ITypedSerializer
    {
        public Type[] AdditionalTypes { get; set; }

        public override void Serialize<T>(Stream stream, T dataObject)
        {
            CreateSerializer(dataObject.GetType()).WriteObject(stream, dataObject);
        }

        public override T Deserialize<T>(Stream stream)
        {
            return (T)Deserialize(stream, typeof(T));
        }

        public override object Deserialize(Stream stream, Type type)
        {
            return CreateSerializer(type).ReadObject(stream);
        }

        private DataContractSerializer CreateSerializer(Type type)
        {
            return new DataContractSerializer(type, new DataContractSerializerSettings
            {
                KnownTypes = AdditionalTypes,
                DataContractResolver = new AssemblyTypeResolver()
            });
        }

        private sealed class AssemblyTypeResolver : DataContractResolver
        {
            public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
            {
                if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
                {
                    return true;
                }
                var dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.FullName);
                typeNamespace = dictionary.Add(type.Assembly.FullName);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                       ?? Type.GetType(typeName + ", " + typeNamespace);
            }
        }
    }
}
