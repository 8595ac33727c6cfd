namespace Talsara.Wpf.DataStructures
{
    /// <summary>
    /// An object carrying a free tag.
    /// </summary>
    public interface ITagged
    {
        object Tag { get; set; }
    }

    /// <summary>
    /// A path step of <see cref="SimpleNode{T}.GetNodeAndCreatePath{TNode}"/>: the node name and
    /// the tag of a node created for it.
    /// </summary>
    public class KeyObjectPair
    {
        public KeyObjectPair(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; private set; }

        public object Value { get; private set; }
    }
}
