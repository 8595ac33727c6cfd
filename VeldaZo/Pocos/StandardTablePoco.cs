using System.Collections.Generic;
using System.Runtime.Serialization;
using VeldaZo.Tools;

namespace VeldaZo
{
    /// <summary>
    /// A property table written into its bookmark: title, text before and after, and the rows.
    /// </summary>
    [DataContract(IsReference = true)]
    public class StandardTablePoco : BookmarkPoco
    {
        public StandardTablePoco()
        {
            Rows = new List<StandardRowPoco>();
        }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string PreText { get; set; }

        [DataMember]
        public string PostText { get; set; }

        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public bool IsRequired { get; set; }

        [DataMember]
        public bool ShowBorder { get; set; }

        [DataMember]
        public bool IsUnitVisible { get; set; }

        [DataMember]
        public List<StandardRowPoco> Rows { get; set; }

        /// <summary>
        /// Takes over the table content and change date of another version of this table, e.g. the
        /// server's; the rows are copied so the two versions share no row. Name, type and comments
        /// stay.
        /// </summary>
        public void AdoptValues(StandardTablePoco other)
        {
            Title = other.Title;
            PreText = other.PreText;
            PostText = other.PostText;
            IsVisible = other.IsVisible;
            IsRequired = other.IsRequired;
            ShowBorder = other.ShowBorder;
            IsUnitVisible = other.IsUnitVisible;
            IsVerified = other.IsVerified;
            LastChangedDate = other.LastChangedDate;
            Rows = other.Rows.DeepCopy();
        }
    }
}
