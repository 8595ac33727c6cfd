// Stand-in for Aspose.Words (a paid library that may not be used here): the document node tree, held in
// memory, with only the members Lie.Legacy and Lie.Client call. It does no layout and no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Words.Saving;

namespace Aspose.Words
{
    public enum NodeType
    {
        Any,
        Document,
        Section,
        Body,
        Paragraph,
        Run,
        Table,
        Row,
        Cell,
        BookmarkStart,
        BookmarkEnd,
        Shape,
        DrawingML
    }

    public enum SaveFormat
    {
        // Docx: the stand-in's own XML of the node tree; Png: a page image.
        Docx,
        Png
    }

    public static class ControlChar
    {
        public const string Cell = "\a";
    }

    public class License
    {
        // No licence is accepted: the stand-in refuses every licence, as the real library does for an invalid one.
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("The license is not valid for this product (Aspose.Words stand-in): " + licenseName);
        }
    }

    public abstract class Node
    {
        internal Document doc;
        internal CompositeNode parent;

        internal Node(Document document)
        {
            doc = document;
        }

        public abstract NodeType NodeType { get; }

        public Document Document => doc;

        public CompositeNode ParentNode => parent;

        public virtual bool IsComposite => false;

        public Range Range => new Range(this);

        public Node NextSibling
        {
            get
            {
                if (parent == null) return null;
                int index = parent.children.IndexOf(this);
                return index + 1 < parent.children.Count ? parent.children[index + 1] : null;
            }
        }

        /// <summary>The next node in document order, or null past the end of rootNode.</summary>
        public Node NextPreOrder(Node rootNode)
        {
            var composite = this as CompositeNode;
            if (composite != null && composite.children.Count > 0) return composite.children[0];
            for (Node node = this; node != null && node != rootNode; node = node.parent)
            {
                Node next = node.NextSibling;
                if (next != null) return next;
            }

            return null;
        }

        public CompositeNode GetAncestor(NodeType ancestorType)
        {
            CompositeNode node = parent;
            while (node != null && node.NodeType != ancestorType) node = node.parent;
            return node;
        }

        public Node Clone(bool isCloneChildren)
        {
            Node clone = DocumentStore.Copy(this);
            clone.parent = null;
            var composite = clone as CompositeNode;
            if (composite != null)
            {
                composite.children = new List<Node>();
                if (isCloneChildren)
                {
                    foreach (Node child in ((CompositeNode)this).children) composite.AppendChild(child.Clone(true));
                }
            }

            return clone;
        }

        public void Remove()
        {
            if (parent != null) parent.RemoveChild(this);
        }

        public virtual string GetText()
        {
            return string.Empty;
        }
    }

    public abstract class CompositeNode : Node
    {
        internal List<Node> children = new List<Node>();

        internal CompositeNode(Document document) : base(document)
        {
        }

        public override bool IsComposite => true;

        public NodeCollection ChildNodes => new NodeCollection(this, null, false);

        public Node FirstChild => children.FirstOrDefault();

        public int Count => children.Count;

        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep)
        {
            return new NodeCollection(this, nodeType, isDeep);
        }

        public Node AppendChild(Node newChild)
        {
            return InsertBefore(newChild, null);
        }

        /// <summary>A null refChild inserts at the beginning.</summary>
        public Node InsertAfter(Node newChild, Node refChild)
        {
            Detach(newChild);
            children.Insert(refChild == null ? 0 : IndexOf(refChild) + 1, newChild);
            newChild.parent = this;
            return newChild;
        }

        public Node RemoveChild(Node oldChild)
        {
            if (!children.Remove(oldChild)) throw new ArgumentException("The node is not a child of this node.");
            oldChild.parent = null;
            return oldChild;
        }

        public override string GetText()
        {
            return string.Concat(children.Select(c => c.GetText()));
        }

        /// <summary>A null refChild appends at the end.</summary>
        internal Node InsertBefore(Node newChild, Node refChild)
        {
            Detach(newChild);
            children.Insert(refChild == null ? children.Count : IndexOf(refChild), newChild);
            newChild.parent = this;
            return newChild;
        }

        internal IEnumerable<Node> Descendants()
        {
            for (Node node = NextPreOrder(this); node != null; node = node.NextPreOrder(this)) yield return node;
        }

        private void Detach(Node newChild)
        {
            if (newChild.doc != doc) throw new ArgumentException("The newChild was created from a different document than the one that created this node.");
            for (Node node = this; node != null; node = node.parent)
            {
                if (node == newChild) throw new ArgumentException("The newChild is an ancestor of this node.");
            }

            newChild.Remove();
        }

        private int IndexOf(Node refChild)
        {
            int index = children.IndexOf(refChild);
            if (index < 0) throw new ArgumentException("The reference node is not a child of this node.");
            return index;
        }
    }

    /// <summary>A live view of the children (or all descendants) of a node, optionally of one node type.</summary>
    public class NodeCollection : IEnumerable
    {
        private readonly CompositeNode owner;
        private readonly NodeType? nodeType;
        private readonly bool isDeep;

        internal NodeCollection(CompositeNode owner, NodeType? nodeType, bool isDeep)
        {
            this.owner = owner;
            this.nodeType = nodeType;
            this.isDeep = isDeep;
        }

        public int Count => Items.Count;

        public Node this[int index] => Items[index];

        private List<Node> Items => (isDeep ? owner.Descendants() : owner.children).Where(n => nodeType == null || nodeType == NodeType.Any || n.NodeType == nodeType).ToList();

        public void Add(Node node)
        {
            owner.AppendChild(node);
        }

        public void Remove(Node node)
        {
            node.Remove();
        }

        public void RemoveAt(int index)
        {
            this[index].Remove();
        }

        public void Clear()
        {
            foreach (Node node in Items) node.Remove();
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class Document : CompositeNode
    {
        /// <summary>A new document holds one section with one empty paragraph.</summary>
        public Document() : base(null)
        {
            doc = this;
            var section = new Section(this);
            AppendChild(section);
            section.AppendChild(new Body(this));
            section.Body.AppendChild(new Paragraph(this));
        }

        /// <summary>Loads a stream the stand-in saved (its own XML of the node tree).</summary>
        public Document(Stream stream) : base(null)
        {
            doc = this;
            DocumentStore.Read(this, stream);
        }

        public override NodeType NodeType => NodeType.Document;

        /// <summary>Without layout, every section counts as one page.</summary>
        public int PageCount => GetChildNodes(NodeType.Section, false).Count;

        public Document Clone()
        {
            var clone = (Document)Clone(true);
            clone.Adopt(clone);
            return clone;
        }

        /// <summary>Copies a node of another document so it can be inserted into this one.</summary>
        public Node ImportNode(Node srcNode, bool isImportChildren)
        {
            Node node = srcNode.Clone(isImportChildren);
            Adopt(node);
            return node;
        }

        public void UpdateFields()
        {
            // The stand-in holds no fields.
        }

        public void UpdatePageLayout()
        {
            // The stand-in does no layout.
        }

        /// <summary>Writes the stand-in's own XML of the node tree (the project saves only as Docx).</summary>
        public void Save(Stream stream, SaveFormat saveFormat)
        {
            DocumentStore.Write(this, stream);
        }

        /// <summary>Writes a blank PNG page image of the page's size, since the stand-in renders nothing.</summary>
        public void Save(string fileName, ImageSaveOptions saveOptions)
        {
            using (FileStream stream = File.Create(fileName)) DocumentStore.WritePage(this, stream, saveOptions);
        }

        private void Adopt(Node node)
        {
            node.doc = this;
            var composite = node as CompositeNode;
            if (composite == null) return;
            foreach (Node child in composite.Descendants()) child.doc = this;
        }
    }

    public class Section : CompositeNode
    {
        internal Section(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.Section;

        public PageSetup PageSetup { get; } = new PageSetup();

        public Body Body => children.OfType<Body>().FirstOrDefault();

        public override string GetText()
        {
            return base.GetText() + "\f";
        }
    }

    public class Body : CompositeNode
    {
        internal Body(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.Body;
    }

    public class Paragraph : CompositeNode
    {
        public Paragraph(Document doc) : base(doc)
        {
        }

        public override NodeType NodeType => NodeType.Paragraph;

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public Font ParagraphBreakFont { get; } = new Font();

        public NodeCollection Runs => new NodeCollection(this, NodeType.Run, false);

        public Section ParentSection => (Section)GetAncestor(NodeType.Section);

        /// <summary>The last paragraph of a cell ends with the cell mark, any other with a paragraph mark.</summary>
        public override string GetText()
        {
            bool endOfCell = parent != null && parent.NodeType == NodeType.Cell && parent.children.Last() == this;
            return base.GetText() + (endOfCell ? ControlChar.Cell : "\r");
        }
    }

    public class Run : Node
    {
        internal Font font = new Font();

        public Run(Document doc, string text) : base(doc)
        {
            Text = text;
        }

        public override NodeType NodeType => NodeType.Run;

        public string Text { get; set; }

        public Font Font => font;

        public override string GetText()
        {
            return Text ?? string.Empty;
        }
    }

    public class BookmarkStart : Node
    {
        internal BookmarkStart(Document doc, string name) : base(doc)
        {
            Name = name;
        }

        public override NodeType NodeType => NodeType.BookmarkStart;

        public string Name { get; set; }

        public Bookmark Bookmark => new Bookmark(this);
    }

    public class BookmarkEnd : Node
    {
        internal BookmarkEnd(Document doc, string name) : base(doc)
        {
            Name = name;
        }

        public override NodeType NodeType => NodeType.BookmarkEnd;

        public string Name { get; set; }
    }

    /// <summary>A bookmark is its start node and the end node of the same name (names ignore case).</summary>
    public class Bookmark
    {
        internal Bookmark(BookmarkStart bookmarkStart)
        {
            BookmarkStart = bookmarkStart;
        }

        public BookmarkStart BookmarkStart { get; }

        public BookmarkEnd BookmarkEnd => BookmarkStart.Document.GetChildNodes(NodeType.BookmarkEnd, true).Cast<BookmarkEnd>()
            .FirstOrDefault(e => string.Equals(e.Name, Name, StringComparison.OrdinalIgnoreCase));

        public string Name => BookmarkStart.Name;

        /// <summary>
        /// Reads the text between start and end (a paragraph mark where a new paragraph begins). Setting it
        /// removes that content, puts one run with the text after the start, in the format of the first
        /// removed run, and brings the end into the start's paragraph.
        /// </summary>
        public string Text
        {
            get
            {
                var text = new StringBuilder();
                foreach (Node node in Between())
                {
                    if (node.NodeType == NodeType.Run) text.Append(((Run)node).Text);
                    else if (node.NodeType == NodeType.Paragraph) text.Append('\r');
                }

                return text.ToString();
            }

            set
            {
                var paragraph = BookmarkStart.ParentNode as Paragraph;
                if (paragraph == null) throw new InvalidOperationException("The bookmark start is not inside a paragraph.");
                BookmarkEnd end = BookmarkEnd;
                if (end == null) throw new InvalidOperationException("The bookmark has no end.");
                var content = Between().Where(n => n.NodeType != NodeType.BookmarkStart && n.NodeType != NodeType.BookmarkEnd && !IsAncestorOf(n, end)).ToList();
                var run = new Run(BookmarkStart.Document, value ?? string.Empty);
                Run first = content.OfType<Run>().FirstOrDefault();
                if (first != null) run.font = DocumentStore.Copy(first.Font);
                foreach (Node node in content.Where(n => !content.Contains(n.ParentNode))) node.Remove();
                paragraph.InsertAfter(run, BookmarkStart);
                if (end != null && end.ParentNode != paragraph)
                {
                    CompositeNode endParagraph = end.ParentNode;
                    paragraph.InsertAfter(end, run);
                    if (endParagraph.Count == 0) endParagraph.Remove();
                }
            }
        }

        private static bool IsAncestorOf(Node node, Node descendant)
        {
            for (Node n = descendant?.ParentNode; n != null; n = n.ParentNode)
            {
                if (n == node) return true;
            }

            return false;
        }

        private IEnumerable<Node> Between()
        {
            BookmarkEnd end = BookmarkEnd;
            Document document = BookmarkStart.Document;
            for (Node node = BookmarkStart.NextPreOrder(document); node != null && node != end; node = node.NextPreOrder(document)) yield return node;
        }
    }

    public class BookmarkCollection : IEnumerable
    {
        private readonly Node node;

        internal BookmarkCollection(Node node)
        {
            this.node = node;
        }

        public Bookmark this[string bookmarkName] => Items.FirstOrDefault(b => string.Equals(b.Name, bookmarkName, StringComparison.OrdinalIgnoreCase));

        private IEnumerable<Bookmark> Items
        {
            get
            {
                var composite = node as CompositeNode;
                if (composite == null) return Enumerable.Empty<Bookmark>();
                return composite.GetChildNodes(NodeType.BookmarkStart, true).Cast<BookmarkStart>().Select(s => s.Bookmark).ToList();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class Range
    {
        private readonly Node node;

        internal Range(Node node)
        {
            this.node = node;
        }

        public string Text => node.GetText();

        public BookmarkCollection Bookmarks => new BookmarkCollection(node);
    }
}
