using System.Runtime.Serialization;
using VeldaZo.Enums;

namespace VeldaZo.Objects
{
    /// <summary>
    /// Outcome of storing an EPD file; ResultText explains a refusal.
    /// </summary>
    [DataContract]
    public class EpdStoreResult
    {
        [DataMember]
        public EpdResultType Result { get; set; }

        [DataMember]
        public string ResultText { get; set; }
    }
}
