using System;
using System.Runtime.Serialization;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// A request to create or change a contact, made for an EPD on behalf of an LCA author or a
    /// declaration owner.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ContactModificationRequestPoco : LegalPersonPoco
    {
        [DataMember]
        public int Epd2LanguageId { get; set; }

        [DataMember]
        public Guid? LcaAuthorId { get; set; }

        [DataMember]
        public Guid? DeclarationOwnerId { get; set; }

        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public ContactModificationRequestType ContactModificationRequestType { get; set; }

        [DataMember]
        public ContactModificationRequestState State { get; set; }
    }
}
