using Newtonsoft.Json;

namespace Talsara.Serialization.Serializers
{
    /// <summary>
    /// JSON that names the type of each object ($type), so polymorphic graphs read back as
    /// written.
    /// </summary>
    public sealed class FastJsonSerializer : JsonSerializer
    {
        protected override JsonSerializerSettings Settings
        {
            get { return new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }; }
        }
    }
}
