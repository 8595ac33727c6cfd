using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    /// <summary>
    /// One life-cycle stage column; ProgId is the LcaColumn value and Name its member name, e.g.
    /// "A1A3".
    /// </summary>
    [DataContract(IsReference = true)]
    public class LcaColumnDefinitionPoco : DtoBase
    {
        [DataMember]
        public int ProgId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int ColumnOrderKey { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }
    }
}
