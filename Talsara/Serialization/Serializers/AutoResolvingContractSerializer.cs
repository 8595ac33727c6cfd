/*
 * Serializes with DataContractSerializer, building a fresh serializer for each call from the
 * object's runtime type on writing or the requested type on reading. The nested resolver writes
 * every type as its full name plus its assembly's full name and on reading turns that pair back
 * into a Type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Talsara.Serialization.Base;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// DataContractSerializer that writes the types of polymorphic members with their full and
    /// assembly names and resolves them again on reading, so no known types need declaring.
    /// </summary>
    public sealed class AutoResolvingContractSerializer : SerializerBase, IContractSerializer, ITypedSerializer
    {
        public Type[] AdditionalTypes { get; set; }

        public override void Serialize<T>(Stream stream, T dataObject)
        {
            CreateSerializer(dataObject.GetType()).WriteObject(stream, dataObject);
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
                var dictionary = new XmlDictionary();
                // For example a type Shop.Order writes the name "Shop.Order" and, as its
                // namespace, the full name of the assembly that holds it.
                typeName = dictionary.Add(type.FullName);
                typeNamespace = dictionary.Add(type.Assembly.FullName);
                return true;
            }

            public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
            {
                // The built-in resolution is tried first; when it yields null, the name and
                // assembly are joined into an assembly-qualified name for Type.GetType, which
                // gives null for a type it cannot find.
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                       ?? Type.GetType(typeName + ", " + typeNamespace);
            }
        }
    }
}
