using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    /// <summary>
    /// A company's contact data, shared by declaration owners and LCA authors. Country holds the
    /// name of a CountryEnumeration member and Logo the asset name of the logo file.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(DeclarationOwnerPoco))]
    [KnownType(typeof(ContactModificationRequestPoco))]
    public class LegalPersonPoco : DataObject
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        [Required(ErrorMessageResourceName = "Validation_Required")]
        public string Name { get; set; }

        [DataMember]
        public string Street { get; set; }

        [DataMember]
        public string HouseNumber { get; set; }

        [DataMember]
        public string PostalCode { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        [Required(ErrorMessageResourceName = "Validation_Required")]
        public string Country { get; set; }

        [DataMember]
        [EmailAddress(ErrorMessageResourceName = "Validation_Email")]
        public string Email { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string Fax { get; set; }

        [DataMember]
        public string Website { get; set; }

        [DataMember]
        public string Logo { get; set; }

        [DataMember]
        public Guid? LogoId { get; set; }

        /// <summary>
        /// The server's contact record; null for a contact that is not in the contact list yet.
        /// </summary>
        [DataMember]
        public int? ContactInfoId { get; set; }

        /// <summary>
        /// Raised by the server on every accepted change, so a higher number marks a newer copy.
        /// </summary>
        [DataMember]
        public int ContactInfoVersion { get; set; }

        [DataMember]
        public DateTime? LastChangedDate { get; set; }
    }
}
