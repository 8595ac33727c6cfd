/*
 * Adds an integer Id data member to DataObject and serves as the common base for transfer objects
 * such as LocalizationPoco.
 */
using System;
using System.Runtime.Serialization;

namespace Talsara.Validation
{
    [Serializable]
    [DataContract(IsReference = true)]
    public abstract class DtoBase : DataObject
    {
        [DataMember]
        public int Id { get; set; }
    }
}
