using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    /// <summary>
    /// One EPD the user may download; Id is the key DownloadEpdFile takes.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EpdDownloadListEntryPoco : DtoBase
    {
        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string DeclarationNumber { get; set; }
    }
}
