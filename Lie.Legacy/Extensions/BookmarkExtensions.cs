/*
 * Extension methods that read, recolour and empty the content of an Aspose bookmark. GetContent
 * collects the nodes strictly between the bookmark's start and end through AsposeHelper, and both
 * Paint and ClearContent iterate that sequence. ClearContent removes the content nodes while
 * keeping any bookmark start or end markers found inside them. It then pulls the bookmark end into
 * the start paragraph and merges the sections when the bookmark spanned them, leaving the bookmark
 * ready for new content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Words;
using Shared.Logging;

namespace Lie.Legacy.Extensions
{
    public static class BookmarkExtensions
    {
        /// <summary>
        /// Get all nodes BETWEEN bookmark.BookmarkStart and bookmark.BookmarkEnd.
        /// The result won't contain bookmark.BookmarkStart and bookmark.BookmarkEnd
        /// </summary>
        public static IEnumerable<Node> GetContent(this Bookmark bookmark)
        {
            if (bookmark == null) return Enumerable.Empty<Node>();

            try
            {
                return AsposeHelper.GetNodeListFromTo(bookmark.BookmarkStart, bookmark.BookmarkEnd);
            }
            catch (InvalidOperationException ex)
            {
                ClientEventSource.Log.OnGetContentOfBookmarkFailed(ex);
            }

            return Enumerable.Empty<Node>();
        }

        public static void Paint(this Bookmark bookmark, System.Drawing.Color color)
        {
            // A null bookmark is ignored; each content node is coloured individually by
            // AsposeHelper.ColorNode.
            if (bookmark == null) return;

            foreach (Node node in bookmark.GetContent())
            {
                AsposeHelper.ColorNode(node, color);
            }
        }

        public static void ClearContent(this Bookmark bookmark)
        {
            foreach (Node node in bookmark.GetContent())
            {
                switch (node.NodeType)
                {
                    // The bookmark markers themselves are left in place, so the bookmark keeps
                    // existing.
                    case NodeType.BookmarkStart:
                    case NodeType.BookmarkEnd:
                        // ignore
                        break;
                    default:
                        // Nodes that no longer have a parent are skipped.
                        if (node.ParentNode != null)
                        {
                            CompositeNode composite = node as CompositeNode;
                            if (composite != null)
                            {
                                // The descendant list is copied with ToList because moving markers
                                // out changes the tree while it is walked. Bookmark starts and
                                // ends inside the node, including those of other bookmarks, are
                                // appended to the node holding this bookmark's start, so they
                                // survive the Remove below.
                                foreach (Node nested in composite.GetChildNodes(NodeType.Any, true).Cast<Node>().ToList())
                                {
                                    if (nested.NodeType == NodeType.BookmarkStart || nested.NodeType == NodeType.BookmarkEnd)
                                    {
                                        bookmark.BookmarkStart.ParentNode.AppendChild(nested);
                                    }
                                }
                            }
                            node.Remove();
                        }
                        break;
                }
            }

            // Both parents are expected to be paragraphs here; the casts throw if a marker sits in
            // any other node type.
            if (bookmark.BookmarkStart.ParentNode != bookmark.BookmarkEnd.ParentNode)
            {
                Paragraph start = (Paragraph)bookmark.BookmarkStart.ParentNode;
                Paragraph end = (Paragraph)bookmark.BookmarkEnd.ParentNode;

                Section startSection = start.ParentSection;
                Section endSection = end.ParentSection;

                // Move the BookmarkEnd to the end of the paragraph that starts the bookmark.
                start.AppendChild(bookmark.BookmarkEnd);

                // Remove the empty paragraph that held the BookmarkEnd.
                if (end.Count == 0)
                {
                    end.Remove();
                }

                // Merge the two sections together by appending all child nodes of the section
                // that ends the bookmark to the section that starts the bookmark.
                if (startSection != endSection)
                {
                    // Body children are moved one at a time from the front; AppendChild detaches
                    // each one from the old body, so FirstChild advances until that body is empty.
                    while (endSection.Body.FirstChild != null)
                    {
                        Node child = endSection.Body.FirstChild;
                        startSection.Body.AppendChild(child);
                    }

                    endSection.Remove();
                }
            }
        }
    }
}
