using Talsara.Serialization.Base;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// Serializer bound to SerializerType.Binary.
    /// </summary>
    public interface IBinarySerializer : ISerializer
    {
    }

    /// <summary>
    /// Serializer bound to SerializerType.DataContract.
    /// </summary>
    public interface IContractSerializer : ISerializer
    {
    }

    /// <summary>
    /// Serializer bound to SerializerType.Xaml (by the WPF library).
    /// </summary>
    public interface IXamlSerializer : ISerializer
    {
    }
}
