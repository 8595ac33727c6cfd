using System.Runtime.Serialization;
using VeldaZo.Enums;

namespace VeldaZo.Objects
{
    /// <summary>
    /// Outcome of a status transition; a refused change comes back here, not as a fault, with
    /// ResultText saying why.
    /// </summary>
    [DataContract]
    public class EpdStatusChangeResult
    {
        [DataMember]
        public EpdResultType Result { get; set; }

        [DataMember]
        public string ResultText { get; set; }
    }
}
