using System;
using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// A signed-in user as the login service returns it; Role is a name such as "Inspector".
    /// </summary>
    [DataContract(IsReference = true)]
    public class UserPoco : DataObject
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Role { get; set; }

        [DataMember]
        public string Firstname { get; set; }

        [DataMember]
        public string Lastname { get; set; }

        [DataMember]
        public GenderType Gender { get; set; }
    }
}
