using System.Runtime.Serialization;
using Talsara.Validation;
using VeldaZo.Enums;

namespace VeldaZo
{
    /// <summary>
    /// One indicator row of an LCA table; ProgId is its row in the Excel template (1 to 25).
    /// </summary>
    [DataContract(IsReference = true)]
    public class LcaRowDefinitionPoco : DtoBase
    {
        [DataMember]
        public int ProgId { get; set; }

        [DataMember]
        public LcaRowType RowType { get; set; }

        [DataMember]
        public string Parameter { get; set; }

        [DataMember]
        public string UnitCode { get; set; }

        [DataMember]
        public int UnitId { get; set; }

        [DataMember]
        public bool ShowExponential { get; set; }
    }
}
