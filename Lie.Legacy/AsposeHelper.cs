using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Aspose.Words;
using Aspose.Words.Drawing;
using Aspose.Words.Tables;
using VeldaZo;
using VeldaZo.Enums;
using Lie.Legacy.Properties;

namespace Lie.Legacy
{
    /// <summary>
    /// Node work on an Aspose document: bookmark texts, images, table rows, html import and
    /// colouring. A bookmark or image missing from the template is skipped silently.
    /// </summary>
    public static class AsposeHelper
    {
        /// <summary>
        /// Dates without a format are written day first, e.g. "21.03.2020".
        /// </summary>
        private const string DefaultDateFormat = "{0:dd.MM.yyyy}";

        /// <summary>
        /// Replaces the bookmark's content with the text. A blank text is replaced by
        /// fallbackIfEmpty when one is given, so a missing fax number can show "-".
        /// </summary>
        public static void ReplaceText(Document document, string bookmarkName, string text, string fallbackIfEmpty = null)
        {
            Bookmark bookmark = document.Range.Bookmarks[bookmarkName];
            if (bookmark == null)
            {
                return;
            }

            bookmark.Text = string.IsNullOrWhiteSpace(text) && fallbackIfEmpty != null ? fallbackIfEmpty : text ?? string.Empty;
        }

        /// <summary>
        /// Writes the text into every bookmark whose name starts with the prefix, e.g. all footers.
        /// </summary>
        public static void ReplaceTextForBookmarkPrefix(Document document, string bookmarkNamePrefix, string text)
        {
            foreach (Bookmark bookmark in document.Range.Bookmarks.OfType<Bookmark>().Where(b => b.Name.StartsWith(bookmarkNamePrefix, StringComparison.Ordinal)).ToList())
            {
                bookmark.Text = text ?? string.Empty;
            }
        }

        /// <summary>
        /// Writes the date with the composite format (null: day.month.year); a missing date is
        /// written as fallbackIfEmpty, or empties the bookmark.
        /// </summary>
        public static void ReplaceDateText(Document document, string bookmarkName, DateTime? date, string format, string fallbackIfEmpty)
        {
            string text = date.HasValue ? string.Format(CultureInfo.InvariantCulture, format ?? DefaultDateFormat, date.Value) : null;
            ReplaceText(document, bookmarkName, text, fallbackIfEmpty);
        }

        /// <summary>
        /// Writes first and last name followed by the gender sign; no user empties the bookmark.
        /// </summary>
        public static void ReplaceUserText(Document document, string bookmarkName, UserPoco user)
        {
            if (user == null)
            {
                ReplaceText(document, bookmarkName, null);
                return;
            }

            string gender = user.Gender == GenderType.Female ? Resources.GenderTextFemale : user.Gender == GenderType.Male ? Resources.GenderTextMale : null;
            ReplaceText(document, bookmarkName, string.Join(" ", new[] { user.Firstname, user.Lastname, gender }.Where(s => !string.IsNullOrWhiteSpace(s))));
        }

        /// <summary>
        /// Puts the image file into the image shape(s) of that name and sizes it within the shape's
        /// frame: keepAspectRatio fits it into the frame, otherwise it takes the frame's size;
        /// allowEnlarge lets it grow beyond its own size (96 dpi); a name holding "_vw" fits the
        /// frame's height only, so the width varies. allWithName fills every shape of the name,
        /// otherwise only the first. A missing file changes nothing.
        /// </summary>
        public static void ReplaceImage(Document document, string imageName, string imagePath, bool keepAspectRatio, bool allowEnlarge, bool allWithName)
        {
            if (string.IsNullOrWhiteSpace(imagePath) || !File.Exists(imagePath))
            {
                return;
            }

            bool variableWidth = imageName.Contains(GlobalConstants.ImageControlSequenceVariableWidth);
            IEnumerable<ShapeBase> shapes = document.GetChildNodes(NodeType.Shape, true).OfType<ShapeBase>()
                .Concat(document.GetChildNodes(NodeType.DrawingML, true).OfType<ShapeBase>())
                .Where(s => s.Name == imageName)
                .ToList();
            foreach (ShapeBase shape in shapes)
            {
                shape.ImageData.SetImage(imagePath);
                double width = shape.ImageData.ImageSize.WidthPixels * 72.0 / 96;
                double height = shape.ImageData.ImageSize.HeightPixels * 72.0 / 96;
                if (keepAspectRatio)
                {
                    double scale = variableWidth ? shape.Height / height : Math.Min(shape.Width / width, shape.Height / height);
                    if (!allowEnlarge)
                    {
                        scale = Math.Min(scale, 1);
                    }

                    width *= scale;
                    height *= scale;
                }
                else if (allowEnlarge)
                {
                    width = shape.Width;
                    height = shape.Height;
                }
                else
                {
                    width = Math.Min(width, shape.Width);
                    height = Math.Min(height, shape.Height);
                }

                shape.Width = width;
                shape.Height = height;
                if (!allWithName)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Removes the table row that holds the bookmark.
        /// </summary>
        public static void RemoveTableRow(Document document, string bookmarkName)
        {
            Bookmark bookmark = document.Range.Bookmarks[bookmarkName];
            Node row = bookmark?.BookmarkStart.GetAncestor(NodeType.Row);
            row?.Remove();
        }

        /// <summary>
        /// The nodes between the two nodes in document order, both excluded, and without the nodes
        /// that hold toNode. The list is complete before it is returned, so callers may remove
        /// nodes while they go through it. Throws when the walk does not reach toNode.
        /// </summary>
        public static IEnumerable<Node> GetNodeListFromTo(Node fromNode, Node toNode)
        {
            if (fromNode == null || toNode == null)
            {
                throw new InvalidOperationException("The node walk needs a start and an end node.");
            }

            var nodes = new List<Node>();
            Document root = fromNode.Document;
            for (Node node = fromNode.NextPreOrder(root); node != toNode; node = node.NextPreOrder(root))
            {
                if (node == null)
                {
                    throw new InvalidOperationException("The node walk ended before it reached the end node.");
                }

                if (!IsAncestorOf(node, toNode))
                {
                    nodes.Add(node);
                }
            }

            return nodes;
        }

        /// <summary>
        /// The rows of the table that holds the bookmark start, or of the first table after it
        /// within the bookmark; an empty list when there is none.
        /// </summary>
        public static List<Row> GetLcaTableRowsForBookmarkName(Document document, string bookmarkName)
        {
            Bookmark bookmark = document.Range.Bookmarks[bookmarkName];
            if (bookmark == null)
            {
                return new List<Row>();
            }

            var table = bookmark.BookmarkStart.GetAncestor(NodeType.Table) as Table;
            BookmarkEnd end = bookmark.BookmarkEnd;
            for (Node node = bookmark.BookmarkStart; table == null && node != null && node != end; node = node.NextPreOrder(document))
            {
                table = node as Table;
            }

            return table == null ? new List<Row>() : table.Rows.OfType<Row>().ToList();
        }

        /// <summary>
        /// Removes script blocks before the html is imported.
        /// </summary>
        public static string HtmlPreProcessing(string html)
        {
            return Talsara.Tools.HtmlHelper.CleanOfScripts(html);
        }

        public static Document GetDocumentFromHtml(string html)
        {
            var document = new Document();
            new DocumentBuilder(document).InsertHtml(html);
            return document;
        }

        /// <summary>
        /// Copies the body content of source after the node and gives every copied node the kept
        /// format. After a node inside a paragraph, a single paragraph's content joins that
        /// paragraph; several blocks go between the paragraph and a new one that takes what
        /// followed the node. The empty paragraph that ends the source body is left out.
        /// </summary>
        public static void InsertDocument(Node insertAfterNode, Document source, FormatKeeper formatKeeper)
        {
            Document target = insertAfterNode.Document;
            List<Node> blocks = source.GetChildNodes(NodeType.Section, false).OfType<Section>().SelectMany(s => s.Body.ChildNodes.OfType<Node>()).ToList();
            var lastParagraph = blocks.LastOrDefault() as Paragraph;
            if (lastParagraph != null && lastParagraph.Count == 0)
            {
                blocks.Remove(lastParagraph);
            }

            if (blocks.Count == 0)
            {
                return;
            }

            var paragraph = insertAfterNode.ParentNode as Paragraph;
            List<Node> nodes = blocks;
            CompositeNode parent = insertAfterNode.ParentNode;
            Node reference = insertAfterNode;
            if (paragraph != null && blocks.Count == 1 && blocks[0] is Paragraph)
            {
                nodes = ((Paragraph)blocks[0]).ChildNodes.OfType<Node>().ToList();
            }
            else if (paragraph != null)
            {
                var tail = (Paragraph)paragraph.Clone(false);
                paragraph.ParentNode.InsertAfter(tail, paragraph);
                while (insertAfterNode.NextSibling != null)
                {
                    tail.AppendChild(insertAfterNode.NextSibling);
                }

                parent = paragraph.ParentNode;
                reference = paragraph;
            }

            foreach (Node node in nodes)
            {
                reference = parent.InsertAfter(target.ImportNode(node, true), reference);
                formatKeeper?.ApplyFormat(reference);
            }
        }

        /// <summary>
        /// Editable text is shown in the colour.
        /// </summary>
        public static void ColorEditableNode(Node node, Color color)
        {
            var run = node as Run;
            if (run != null)
            {
                run.Font.Color = color;
            }
        }

        /// <summary>
        /// Paints the node solid in the colour: a run's text and highlight, a paragraph's or cell's
        /// background.
        /// </summary>
        public static void ColorNode(Node node, Color color)
        {
            switch (node.NodeType)
            {
                case NodeType.Run:
                    ((Run)node).Font.Color = color;
                    ((Run)node).Font.HighlightColor = color;
                    break;
                case NodeType.Paragraph:
                    ((Paragraph)node).ParagraphFormat.Shading.BackgroundPatternColor = color;
                    break;
                case NodeType.Cell:
                    ((Cell)node).CellFormat.Shading.BackgroundPatternColor = color;
                    break;
            }
        }

        private static bool IsAncestorOf(Node node, Node descendant)
        {
            for (Node parent = descendant.ParentNode; parent != null; parent = parent.ParentNode)
            {
                if (parent == node)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
