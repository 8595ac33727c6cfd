using System;
using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// The stored part of an editable bookmark of the document, found by Name; Type tells which
    /// derived class holds its content.
    /// </summary>
    [DataContract(IsReference = true)]
    [KnownType(typeof(TextBookmarkPoco))]
    [KnownType(typeof(StandardTablePoco))]
    [KnownType(typeof(LcaPoco))]
    public class BookmarkPoco : DataObject
    {
        public BookmarkPoco()
        {
            CommentStack = new CommentStackPoco();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public BookmarkType Type { get; set; }

        [DataMember]
        public bool IsVerified { get; set; }

        [DataMember]
        public DateTime? LastChangedDate { get; set; }

        [DataMember]
        public CommentStackPoco CommentStack { get; set; }
    }
}
