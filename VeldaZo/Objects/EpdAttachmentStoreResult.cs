/*
 * Carries the result type the server returns after storing an EPD attachment.
 */
using System.Runtime.Serialization;
using VeldaZo.Enums;

namespace VeldaZo.Objects
{
    [DataContract]
    public class EpdAttachmentStoreResult
    {
        [DataMember]
        public EpdResultType Result { get; set; }
    }
}
