/*
 * Holds a bookmark's comments; the constructor's empty list applies only to objects made in code,
 * because the DataContract serializer skips constructors.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    [DataContract(IsReference = true)]
    public class CommentStackPoco : DataObject
    {
        public CommentStackPoco()
        {
            Comments = new List<CommentPoco>();
        }

        [DataMember]
        public List<CommentPoco> Comments { get; set; }
    }
}
