// Stand-in for the EPD server: reads, changes and makes EPD packages with the project's EpdDocumentContainer
// (Lie.Legacy), the format the program opens, saves, uploads and downloads.
using System;
using System.IO;
using System.Linq;
using Aspose.Words;
using Lie.Legacy;
using VeldaZo;

namespace EpdServer
{
    internal static class EpdPackage
    {
        public static EpdDocumentPoco ReadDocument(byte[] package)
        {
            return Use(EpdDocumentContainer.FromBytes(package), c => c.Document);
        }

        public static byte[] Change(byte[] package, Action<EpdDocumentPoco> change)
        {
            return Use(EpdDocumentContainer.FromBytes(package), c =>
            {
                change(c.Document);
                return c.ToBytes();
            });
        }

        /// <summary>
        /// A package whose Word document holds the title and the document's text bookmarks.
        /// </summary>
        public static byte[] Create(EpdDocumentPoco document)
        {
            var word = new Document();
            var builder = new DocumentBuilder(word);
            builder.Writeln(document.ProductName);
            foreach (TextBookmarkPoco bookmark in document.Bookmarks.OfType<TextBookmarkPoco>())
            {
                builder.StartBookmark(bookmark.Name);
                builder.InsertHtml(bookmark.Text);
                builder.EndBookmark(bookmark.Name);
            }
            return Use(new EpdDocumentContainer(document, word), c => c.ToBytes());
        }

        /// <summary>
        /// Removes the container's asset folder after use.
        /// </summary>
        public static T Use<T>(EpdDocumentContainer container, Func<EpdDocumentContainer, T> use)
        {
            try
            {
                return use(container);
            }
            finally
            {
                Directory.Delete(container.AssetFolder, true);
            }
        }
    }
}
