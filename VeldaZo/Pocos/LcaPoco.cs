using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VeldaZo
{
    /// <summary>
    /// The LCA results: the declared unit (Value, Unit, Name), the column definitions shared by
    /// all tables, and the tables themselves.
    /// </summary>
    [DataContract(IsReference = true)]
    public class LcaPoco : BookmarkPoco
    {
        public LcaPoco()
        {
            Tables = new List<LcaTablePoco>();
            TableColumns = new List<LcaColumnDefinitionPoco>();
        }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string Unit { get; set; }

        [DataMember]
        public List<LcaTablePoco> Tables { get; set; }

        /// <summary>
        /// Every column, hidden ones included, in the order the table values follow.
        /// </summary>
        [DataMember]
        public List<LcaColumnDefinitionPoco> TableColumns { get; set; }
    }
}
