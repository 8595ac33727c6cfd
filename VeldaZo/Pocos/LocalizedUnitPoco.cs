using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    /// <summary>
    /// A unit in one language, kept under the key "UnitId_LCID"; Shortname is the formula markup
    /// written into the document, DisplayText the text shown in the editor.
    /// </summary>
    [DataContract(IsReference = true)]
    public class LocalizedUnitPoco : DataObject
    {
        [DataMember]
        public int UnitId { get; set; }

        [DataMember]
        public int LCID { get; set; }

        [DataMember]
        public string Shortname { get; set; }

        [DataMember]
        public string DisplayText { get; set; }
    }
}
