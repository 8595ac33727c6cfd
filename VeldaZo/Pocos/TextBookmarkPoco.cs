using System.Runtime.Serialization;

namespace VeldaZo
{
    /// <summary>
    /// HTML content of a text bookmark; HelpText is shown while Text is empty.
    /// </summary>
    [DataContract(IsReference = true)]
    public class TextBookmarkPoco : BookmarkPoco
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string HelpText { get; set; }
    }
}
