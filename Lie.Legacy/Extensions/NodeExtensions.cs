/*
 * Debug helpers that render an Aspose node tree as indented text. GetNodesAndLevel walks the tree
 * depth first, pairing each node with its depth below the starting node. GetGraphicalAsposeLayout
 * turns each pair into one line giving the node type and a short description, using the
 * GetDescription overloads for paragraphs, shapes and DrawingML images.
 * SaveAndOpenGraphicalAsposeLayout writes that text to a temporary .txt file and passes the path
 * to Process.Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Words;
using Aspose.Words.Drawing;

namespace Lie.Legacy.Extensions
{
    public static class NodeExtensions
    {
        public static void SaveAndOpenGraphicalAsposeLayout(this Node node)
        {
            var tempFile = Path.ChangeExtension(Path.GetTempFileName(), "txt");
            var text = node.GetGraphicalAsposeLayout();
            File.WriteAllText(tempFile, text);
            System.Diagnostics.Process.Start(tempFile);
        }

        public static string GetGraphicalAsposeLayout(this Node node)
        {
            // A null node yields null, not an empty string.
            if (node == null) return null;

            var nodes = GetNodesAndLevel(node);

            var sb = new StringBuilder();
            foreach (var n in nodes)
            {
                var nodePrefix = $"-{n.Item1.NodeType}: ";
                // Node types without a case below fall back to the node's ToString.
                var nodeContent = n.Item1.ToString();

                switch (n.Item1.NodeType)
                {
                    case NodeType.Run:
                        var text = ((Run)n.Item1).Text;
                        // Empty or whitespace runs show as <null>, and Environment.NewLine
                        // sequences become spaces so each node stays on one output line.
                        nodeContent = string.IsNullOrWhiteSpace(text) 
                            ? "<null>" 
                            : text.Replace(Environment.NewLine, " ");
                        break;
                    case NodeType.Paragraph:
                        nodeContent = GetDescription((Paragraph)n.Item1) ?? "<null>";
                        break;
                    case NodeType.BookmarkStart:
                        nodeContent = ((BookmarkStart)n.Item1).Name;
                        break;
                    case NodeType.BookmarkEnd:
                        nodeContent = ((BookmarkEnd)n.Item1).Name;
                        break;
                    case NodeType.Shape:
                        nodeContent = GetDescription((Shape)n.Item1);
                        break;
                    case NodeType.DrawingML:
                        nodeContent = GetDescription((DrawingML)n.Item1);
                        break;
                        
                }

                // Two spaces per level: a Run at level 3 below the start node is printed after six
                // spaces, e.g. '      -Run: text'.
                var padding = new string(Enumerable.Repeat(' ', n.Item2 * 2).ToArray());
                sb.AppendLine(padding + nodePrefix + nodeContent);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Lists only the paragraph style, as [style=(name=..., id=...)]; a paragraph without a
        /// style gives [].
        /// </summary>
        private static string GetDescription(Paragraph paragraph)
        {
            var dict = new Dictionary<string, string>();
            if (paragraph.ParagraphFormat != null && paragraph.ParagraphFormat.Style != null)
            {
                var style = paragraph.ParagraphFormat.Style;
                dict.Add("style", $"(name={style.Name}, id={style.StyleIdentifier})");
            }

            var propsString = string.Join(", ", dict.Select(p => $"{p.Key}={p.Value}"));

            return $"[{propsString}]";
        }

        /// <summary>
        /// Pre-order traversal: the node is yielded before its children, and each child's subtree
        /// is finished before the next sibling starts. The starting node gets the given level,
        /// which defaults to 0.
        /// </summary>
        public static IEnumerable<Tuple<Node, int>> GetNodesAndLevel(Node node, int level = 0)
        {
            yield return Tuple.Create(node, level);
            if (!node.IsComposite) yield break;

            var compositeNode = (CompositeNode)node;
            foreach (Node childNode in compositeNode.ChildNodes)
            {
                foreach (var tuple in GetNodesAndLevel(childNode, level + 1))
                {
                    yield return tuple;
                }
            }
        }

        /// <summary>
        /// Returns a message for the first missing piece it meets (image, image data, size);
        /// otherwise the alt text and pixel size, e.g. [at=Logo, w=640, h=480].
        /// </summary>
        private static string GetDescription(DrawingML shape)
        {
            if (!shape.HasImage) return "No image";
            if (shape.ImageData == null) return "No image data";
            if (shape.ImageData.ImageSize == null) return "No image size";

            return $"[at={shape.AlternativeText}, w={shape.ImageData.ImageSize.WidthPixels}, h={shape.ImageData.ImageSize.HeightPixels}]";
        }

        /// <summary>
        /// Same checks and output format as the DrawingML overload, for Shape nodes.
        /// </summary>
        private static string GetDescription(Shape shape)
        {
            if (!shape.HasImage) return "No image";
            if (shape.ImageData == null) return "No image data";
            if (shape.ImageData.ImageSize == null) return "No image size";

            return $"[at={shape.AlternativeText}, w={shape.ImageData.ImageSize.WidthPixels}, h={shape.ImageData.ImageSize.HeightPixels}]";
        }
    }
}
