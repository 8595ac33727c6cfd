/*
 * One entry in the list of users holding a role on an EPD language version. It carries the user's
 * contact and language data, the role, whether the role comes from an invitation or a request, and
 * whether the entry may be edited or deleted. Like the other entries, it travels as a data
 * contract with reference tracking.
 */
using System;
using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// A user's role on one EPD, with the user's name, gender and language (e.g. "de-DE").
    /// </summary>
    [DataContract(IsReference = true)]
    public class EpdAuthorisationListEntryPoco : DtoBase
    {
        /// <summary>
        /// Same id property as EpdDocumentPoco.Epd2LanguageId, tying the role to one language
        /// version.
        /// </summary>
        [DataMember]
        public int Epd2LanguageId { get; set; }

        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string LastName { get; set; }

        [DataMember]
        public string LanguageCode { get; set; }

        [DataMember]
        public GenderType Gender { get; set; }

        [DataMember]
        public EpdRoleType EpdRole { get; set; }

        [DataMember]
        public bool IsInvited { get; set; }

        [DataMember]
        public bool IsRequested { get; set; }

        [DataMember]
        public bool CanEdit { get; set; }

        [DataMember]
        public bool CanDelete { get; set; }
    }
}
