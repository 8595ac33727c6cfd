// Stand-in for Aspose.Words (a paid library that may not be used here): DocumentBuilder, a cursor in the node
// tree that writes runs, paragraphs, tables, bookmarks and simple HTML, with only the members the project calls.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Aspose.Words.Drawing;
using Aspose.Words.Tables;

namespace Aspose.Words
{
    /// <summary>
    /// The cursor sits in a paragraph before a node (null: at the paragraph's end). ParagraphFormat is the
    /// current paragraph's own format; Font is copied into every run written; CellFormat is the current cell's.
    /// </summary>
    public class DocumentBuilder
    {
        private static readonly Regex HtmlToken = new Regex(@"<(/?)([A-Za-z0-9]+)([^>]*)>|([^<]+)");
        private static readonly string[] BlockTags = { "p", "div", "li", "h1", "h2", "h3", "h4", "h5", "h6" };

        private readonly Document document;
        private readonly CellFormat looseCellFormat = new CellFormat();
        private Paragraph paragraph;
        private Node current;
        private Table table;
        private Row row;
        private Paragraph afterTable;

        public DocumentBuilder(Document doc)
        {
            document = doc;
            paragraph = doc.GetChildNodes(NodeType.Paragraph, true).OfType<Paragraph>().FirstOrDefault();
            if (paragraph == null) throw new InvalidOperationException("The document holds no paragraph.");
            current = paragraph.FirstChild;
        }

        public Font Font { get; } = new Font();

        public ParagraphFormat ParagraphFormat => paragraph.ParagraphFormat;

        public CellFormat CellFormat => (paragraph.ParentNode as Cell)?.CellFormat ?? looseCellFormat;

        /// <summary>To the end of a paragraph, or before an inline node.</summary>
        public void MoveTo(Node node)
        {
            var target = node as Paragraph ?? node?.ParentNode as Paragraph;
            if (target == null) throw new ArgumentException("The node is neither a paragraph nor inside one.");
            paragraph = target;
            current = node is Paragraph ? null : node;
        }

        public bool MoveToBookmark(string bookmarkName, bool isStart, bool isAfter)
        {
            Bookmark bookmark = document.Range.Bookmarks[bookmarkName];
            Node target = bookmark == null ? null : isStart ? (Node)bookmark.BookmarkStart : bookmark.BookmarkEnd;
            if (target == null || !(target.ParentNode is Paragraph)) return false;
            MoveTo(target);
            if (isAfter) current = target.NextSibling;
            return true;
        }

        public void Write(string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            var run = new Run(document, text);
            run.font = DocumentStore.Copy(Font);
            Insert(run);
        }

        public void Writeln(string text)
        {
            Write(text);
            Writeln();
        }

        /// <summary>Ends the paragraph at the cursor: what follows the cursor moves into a new paragraph of the same format.</summary>
        public void Writeln()
        {
            var next = (Paragraph)paragraph.Clone(false);
            paragraph.ParentNode.InsertAfter(next, paragraph);
            Node first = current;
            while (current != null)
            {
                Node node = current;
                current = node.NextSibling;
                next.AppendChild(node);
            }

            paragraph = next;
            current = first;
        }

        public BookmarkStart StartBookmark(string bookmarkName)
        {
            return (BookmarkStart)Insert(new BookmarkStart(document, bookmarkName));
        }

        public BookmarkEnd EndBookmark(string bookmarkName)
        {
            return (BookmarkEnd)Insert(new BookmarkEnd(document, bookmarkName));
        }

        /// <summary>The table goes before the cursor's paragraph, which is split first if the cursor is not at its start.</summary>
        public Table StartTable()
        {
            if (current != paragraph.FirstChild) Writeln();
            table = new Table(document);
            paragraph.ParentNode.InsertBefore(table, paragraph);
            afterTable = paragraph;
            row = null;
            return table;
        }

        /// <summary>A new cell takes the format of the current cell and holds one paragraph, where the cursor goes.</summary>
        public Cell InsertCell()
        {
            if (table == null) throw new InvalidOperationException("StartTable must be called before InsertCell.");
            var cell = new Cell(document) { cellFormat = DocumentStore.Copy(CellFormat) };
            if (row == null) row = (Row)table.AppendChild(new Row(document));
            row.AppendChild(cell);
            var cellParagraph = (Paragraph)paragraph.Clone(false);
            cell.AppendChild(cellParagraph);
            MoveTo(cellParagraph);
            return cell;
        }

        public Row EndRow()
        {
            Row ended = row;
            row = null;
            return ended;
        }

        public Table EndTable()
        {
            Table ended = table;
            table = null;
            row = null;
            paragraph = afterTable;
            current = afterTable.FirstChild;
            return ended;
        }

        /// <summary>
        /// Simple HTML: p, div, li and h1-h6 end in a paragraph break; b/strong, i/em, u, sub and sup format
        /// the runs written in the builder's font; br is a line break; img inserts an image shape.
        /// </summary>
        public void InsertHtml(string html)
        {
            int bold = 0, italic = 0, underline = 0, subscript = 0, superscript = 0;
            bool written = false;
            foreach (Match token in HtmlToken.Matches(html ?? string.Empty))
            {
                string tag = token.Groups[2].Value.ToLowerInvariant();
                int step = token.Groups[1].Value == "/" ? -1 : 1;
                if (token.Groups[4].Success)
                {
                    string text = Regex.Replace(WebUtility.HtmlDecode(token.Value), @"\s+", " ");
                    if (!written) text = text.TrimStart();
                    if (text.Length == 0) continue;
                    var run = new Run(document, text);
                    run.font = DocumentStore.Copy(Font);
                    run.Font.Bold |= bold > 0;
                    run.Font.Italic |= italic > 0;
                    if (underline > 0) run.Font.Underline = Underline.Single;
                    run.Font.Subscript |= subscript > 0;
                    run.Font.Superscript |= superscript > 0;
                    Insert(run);
                    written = true;
                }
                else if (BlockTags.Contains(tag))
                {
                    if (step < 0 || written) Writeln();
                    written = false;
                    ParagraphFormat.IsListItem = tag == "li" && step > 0;
                }
                else if (tag == "b" || tag == "strong") bold = Math.Max(0, bold + step);
                else if (tag == "i" || tag == "em") italic = Math.Max(0, italic + step);
                else if (tag == "u") underline = Math.Max(0, underline + step);
                else if (tag == "sub") subscript = Math.Max(0, subscript + step);
                else if (tag == "sup") superscript = Math.Max(0, superscript + step);
                else if (tag == "br")
                {
                    Insert(new Run(document, "\v"));
                    written = true;
                }
                else if (tag == "img" && step > 0)
                {
                    Match source = Regex.Match(token.Groups[3].Value, "src\\s*=\\s*[\"']([^\"']*)[\"']", RegexOptions.IgnoreCase);
                    InsertImage(source.Success ? WebUtility.HtmlDecode(source.Groups[1].Value) : string.Empty);
                    written = true;
                }
            }
        }

        /// <summary>An image shape sized at 96 dpi; a missing file leaves an empty one-inch frame.</summary>
        private void InsertImage(string source)
        {
            Uri uri;
            string fileName = Uri.TryCreate(source, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : source;
            var shape = new Shape(document, ShapeType.Image) { Width = 72, Height = 72 };
            if (File.Exists(fileName))
            {
                shape.ImageData.SetImage(fileName);
                ImageSize size = shape.ImageData.ImageSize;
                shape.Width = size.WidthPixels * 72.0 / 96;
                shape.Height = size.HeightPixels * 72.0 / 96;
            }

            Insert(shape);
        }

        private Node Insert(Node node)
        {
            return paragraph.InsertBefore(node, current);
        }
    }
}
