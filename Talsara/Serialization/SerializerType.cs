/*
 * Lists the serializer kinds, one enum member for each format.
 */
namespace Talsara.Serialization
{   
    public enum SerializerType
    {
        Binary,
        DataContract,
        Xml,
        Json,
        DataContractJson,
        Xaml,
        FastJson
    }
}
