/*
 * One translation: a culture name paired with its text, serialized as a data contract that keeps
 * object references.
 */
using System;
using System.Runtime.Serialization;
using Talsara.Validation;

namespace Talsara.Localization
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class LocalizedValueDto : DtoBase
    {
        [DataMember]
        public string Culture { get; set; }
        [DataMember]
        public string Value { get; set; }
    }
}
