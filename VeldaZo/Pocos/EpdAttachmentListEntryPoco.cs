using System;
using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    /// <summary>
    /// A file attached to an EPD, with the current user's rights on it.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EpdAttachmentListEntryPoco : DataObject
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public int Epd2LanguageId { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsPublic { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }

        [DataMember]
        public bool CanDownload { get; set; }
    }
}
