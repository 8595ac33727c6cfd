using System.Runtime.Serialization;

namespace VeldaZo
{
    [DataContract(IsReference = true)]
    public class DeclarationOwnerPoco : LegalPersonPoco
    {
        /// <summary>
        /// The flagged owner fills the main owner fields of the document.
        /// </summary>
        [DataMember]
        public bool IsFirstDeclarationOwner { get; set; }
    }
}
