/*
 * Gathers one EPD language version for transfer: the scalar values written into the document, the
 * inspector, the lists of owners, authors and bookmarks, and the LCA results. The class holds no
 * logic of its own; it is filled and read by code elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// The data of one EPD in one language: the properties written into the document, its owners
    /// and LCA authors, the LCA results and the editable bookmarks.
    /// </summary>
    [DataContract(IsReference = true)]
    public class EpdDocumentPoco : DataObject
    {
        /// <summary>
        /// The constructor creates the three lists only for objects made in code. The DataContract
        /// serializer does not run constructors, so a received document has whatever lists the data
        /// held. Lca is never created here and stays null until it is set.
        /// </summary>
        public EpdDocumentPoco()
        {
            Owners = new List<DeclarationOwnerPoco>();
            Authors = new List<LegalPersonPoco>();
            Bookmarks = new List<BookmarkPoco>();
        }

        [DataMember]
        public int Epd2LanguageId { get; set; }

        /// <summary>
        /// Windows numeric culture identifier, kept beside the Culture name; LocalizedUnitPoco
        /// carries the same kind of id.
        /// </summary>
        [DataMember]
        public int LCID { get; set; }

        /// <summary>
        /// Culture name of the document, e.g. "de-DE".
        /// </summary>
        [DataMember]
        public string Culture { get; set; }

        [DataMember]
        public EpdStatus Status { get; set; }

        [DataMember]
        public DeclarationType DeclarationType { get; set; }

        [DataMember]
        public bool OptionEcoEpd { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ManufacturerName { get; set; }

        [DataMember]
        public string DeclarationNumber { get; set; }

        [DataMember]
        public string PcrName { get; set; }

        [DataMember]
        public string EpdChairmanName { get; set; }

        [DataMember]
        public string EpdPresidentName { get; set; }

        [DataMember]
        public string TitleImage { get; set; }

        [DataMember]
        public string TitleImageSmall { get; set; }

        [DataMember]
        public string HeadlineImage { get; set; }

        [DataMember]
        public DateTime? PublishingDate { get; set; }

        [DataMember]
        public DateTime? ExpiresDate { get; set; }

        [DataMember]
        public DateTime? PcrDate { get; set; }

        [DataMember]
        public DateTime? MasterDocumentDate { get; set; }

        [DataMember]
        public UserPoco Inspector { get; set; }

        [DataMember]
        public List<DeclarationOwnerPoco> Owners { get; set; }

        [DataMember]
        public List<LegalPersonPoco> Authors { get; set; }

        /// <summary>
        /// LcaPoco derives from BookmarkPoco, so the same object can also sit in Bookmarks.
        /// IsReference = true lets the serializer keep such a shared object as one instance across
        /// a round trip.
        /// </summary>
        [DataMember]
        public LcaPoco Lca { get; set; }

        [DataMember]
        public List<BookmarkPoco> Bookmarks { get; set; }
    }
}
