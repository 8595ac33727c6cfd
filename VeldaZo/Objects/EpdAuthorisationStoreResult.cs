using System.Runtime.Serialization;
using VeldaZo.Enums;

namespace VeldaZo.Objects
{
    /// <summary>
    /// Outcome of a role change; ResultText is the server's message for the user.
    /// </summary>
    [DataContract]
    public class EpdAuthorisationStoreResult
    {
        [DataMember]
        public EpdResultType Result { get; set; }

        [DataMember]
        public string ResultText { get; set; }
    }
}
