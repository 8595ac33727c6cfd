/*
 * One comment in a bookmark's comment stack: who wrote it (id and name), its text and when it was
 * written, sent as a data contract with reference tracking.
 */
using System;
using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    [DataContract(IsReference = true)]
    public class CommentPoco : DataObject
    {
        [DataMember]
        public Guid AuthorId { get; set; }

        [DataMember]
        public string AuthorName { get; set; }

        [DataMember]
        public string Text { get; set; }

        /// <summary>
        /// UTC time the comment was written.
        /// </summary>
        [DataMember]
        public DateTime Created { get; set; }
    }
}
