using System.Runtime.Serialization;
using Talsara.Validation;

namespace VeldaZo
{
    /// <summary>
    /// One cell of an LCA table, addressed by the ProgIds of its row and column; null is no value.
    /// </summary>
    [DataContract(IsReference = true)]
    public class LcaValuePoco : DataObject
    {
        [DataMember]
        public int RowProgId { get; set; }

        [DataMember]
        public int ColumnProgId { get; set; }

        [DataMember]
        public double? Value { get; set; }
    }
}
