/*
 * Renders a cloned word-processing document to per-page PNG previews and builds a hit map that
 * locates editable bookmarks on each page. Refresh updates fields and layout, highlights editable
 * regions and saves previews. It then calls BuildDocumentMap, which paints each editable bookmark
 * a distinct color, saves low-resolution hit maps and scans them with AForge blob detection to
 * produce Occurrence rectangles. The blue byte of each color links an Occurrence back to its
 * bookmark through colorMap, which the lookup and Show methods query. Lookups return nothing until
 * Refresh has run, and Dispose deletes the temporary images.
 */
namespace Lie.Client.Domain
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Security;
    using System.Threading;
    using System.Windows;
    using Aspose.Words;
    using Aspose.Words.Saving;
    using AForge;
    using AForge.Imaging;
    using AForge.Imaging.Filters;
    using Base;
    using Talsara.Extensions;
    using Talsara.UI;
    using Lie.Client.Annotation;
    using Lie.Client.Tools;
    using Lie.Legacy;
    using Lie.Legacy.Extensions;
    using Shared.Logging;
    using Color = System.Drawing.Color;
    using ColorFiltering = AForge.Imaging.Filters.ColorFiltering;
    using Document = Aspose.Words.Document;
    using IBuHelper = Lie.Legacy.IbuHelper;
    using Pen = System.Drawing.Pen;
    using Point = System.Drawing.Point;
    using RGB = AForge.Imaging.RGB;

    /// <summary>
    /// Rendered document class
    /// </summary>
    public class RenderedDocument : ObservableObject, IDisposable
    {
        /// <summary>
        /// Resolution in dots per inch for the hit-map images. It is a quarter of
        /// PREVIEW_RESOLUTION, so one hit-map pixel covers four preview pixels along each axis.
        /// </summary>
        private const int HIT_MAP_RESOLUTION = 48;

        /// <summary>
        /// Red and green value that marks a painted bookmark pixel. Only pixels with R == G == 127
        /// count as bookmark paint, and their blue byte carries the bookmark's code.
        /// </summary>
        private const int OTHER_COLOR_BYTE = 127;

        private const int PREVIEW_RESOLUTION = 192;

        /// <summary>
        /// The color map
        /// </summary>
        private readonly Dictionary<int, OccurrencesOfBookmark> colorMap = new Dictionary<int, OccurrencesOfBookmark>();

        /// <summary>
        /// The document
        /// </summary>
        private Document document;

        /// <summary>
        /// The pages
        /// </summary>
        private readonly Dictionary<int, RenderedDocumentPage> pages;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenderedDocument" /> class.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <exception cref="ArgumentNullException">doc</exception>
        public RenderedDocument(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            // Works on a clone so the highlighting and bookmark painting done by Refresh change
            // this copy rather than the caller's document.
            this.document = doc.Clone();
            this.pages = new Dictionary<int, RenderedDocumentPage>();
        }

        /// <summary>
        /// Gets all occurrences.
        /// </summary>
        /// <value>All occurrences.</value>
        public IEnumerable<Occurrence> AllOccurrences =>
            (this.Pages == null) || this.Pages.None()
                ? new Occurrence[0]
                : this.Pages.SelectMany(p => p.Occurrences);

        /// <summary>
        /// Gets the pages.
        /// </summary>
        /// <value>The pages.</value>
        public IEnumerable<RenderedDocumentPage> Pages => this.pages.Values;

        /// <summary>
        /// Clears the visible occurences.
        /// </summary>
        public void ClearVisibleOccurences()
        {
            // Hides every occurrence on every page, including occurrences whose color code has no
            // entry in colorMap.
            foreach (var occ in this.AllOccurrences)
            {
                occ.IsVisible = false;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the color-coded bookmark name.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>Retrieved string.</returns>
        public string GetBookmarkFromColorCode(int code)
        {
            if (this.colorMap == null)
            {
                return null;
            }

            // An unknown code yields null rather than throwing.
            return !this.colorMap.ContainsKey(code) ? null : this.colorMap[code].Bookmark;
        }

        /// <summary>
        /// Gets the name of the bookmark from cursor position.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="relativePosition">The relative position.</param>
        /// <returns>The bookmark name.</returns>
        public string GetBookmarkNameFromCursorPosition(int pageIndex, Vector relativePosition)
        {
            if (!this.pages.ContainsKey(pageIndex))
            {
                return null;
            }

            // Takes the first occurrence on the page whose rectangle contains the position.
            // Single-color blobs are stored first, largest first, followed by those split out of
            // merged blobs, so where rectangles overlap this order decides the result.
            var releventOccurence =
                this.pages[pageIndex].Occurrences.Where(occ => occ.Contains(relativePosition))
                    .FirstOrDefault();

            if (releventOccurence == null)
            {
                return null;
            }

            // GetOccurrences keeps any blue value it finds, so an occurrence can carry a code that
            // no bookmark was painted with; such a hit resolves to null.
            if (!this.colorMap.ContainsKey(releventOccurence.ColorCode))
            {
                return null;
            }

            return this.colorMap[releventOccurence.ColorCode].Bookmark;
        }

        /// <summary>
        /// Gets the bookmark position.
        /// </summary>
        /// <param name="bookmarkName">Name of the bookmark.</param>
        /// <returns>
        /// The x and Y coord.
        /// </returns>
        public double? GetBookmarkPosition(string bookmarkName)
        {
            // Searches colorMap by name and returns null if the bookmark was not editable or no
            // map has been built yet.
            var o = this.colorMap.Values.FirstOrDefault(b => b.Bookmark == bookmarkName);
            if (o == null)
            {
                return null;
            }

            return o.FirstPosition;
        }

        /// <summary>
        /// Gets the color map path.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>Retrieved string.</returns>
        public string GetColoredImagePath(int pageIndex)
        {
            if (this.pages == null)
            {
                return null;
            }

            return !this.pages.ContainsKey(pageIndex) ? null : this.pages[pageIndex].HitMapPath;
        }

        /// <summary>
        /// Gets the occurances.
        /// </summary>
        /// <param name="bookmark">The bookmark.</param>
        /// <returns>IEnumerable' 1 </returns>
        public IEnumerable<Occurrence> GetOccurances(string bookmark)
        {
            // Returns the OccurrencesOfBookmark itself, which enumerates as its occurrences; an
            // unmapped name yields an empty array.
            var o = this.colorMap.Values.FirstOrDefault(v => v.Bookmark == bookmark);
            if (o == null)
            {
                return new Occurrence[0];
            }

            return o;
        }

        /// <summary>
        /// Gets the preview image path.
        /// </summary>
        /// <param name="pageIndex">Index of the page.</param>
        /// <returns>Retrieved string.</returns>
        public string GetPreviewImagePath(int pageIndex)
        {
            if (this.document == null)
            {
                return null;
            }

            if (this.pages == null)
            {
                return null;
            }

            return !this.pages.ContainsKey(pageIndex) ? null : this.pages[pageIndex].PreviewImagePath;
        }

        /// <summary>
        /// Refreshes the specified token.
        /// </summary>
        /// <param name="token">The token.</param>
        public void Refresh(CancellationToken token)
        {
            // Any failure is logged and rethrown. Cancellation simply returns early and keeps
            // whatever pages were built up to that point.
            try
            {
                if (this.document == null)
                {
                    return;
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Fields are updated before layout so the page count and the rendered text reflect
                // the computed field values.
                this.document.UpdateFields();
                if (token.IsCancellationRequested)
                {
                    return;
                }

                this.document.UpdatePageLayout();
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Page entries are rebuilt from index 0 so that each key equals the document's
                // page index.
                this.pages.Clear();
                // Highlighting edit regions changes formatting, so layout is recomputed before any
                // page is saved.
                IBuHelper.HighlightForEdit(this.document, Color.DarkSlateGray);
                this.document.UpdatePageLayout();
                var folder = TempFolderHelper.GetTempFolder();
                for (var k = 0; k < this.document.PageCount; k++)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    // Files are named by page index; for example, page 3 becomes 3.png in the temp
                    // folder.
                    var path = Path.Combine(folder, $"{k}.png");
                    // Each call saves exactly one page at 192 dpi.
                    this.document.Save(path, new ImageSaveOptions(SaveFormat.Png) { PageCount = 1, PageIndex = k, Resolution = PREVIEW_RESOLUTION });
                    this.pages.Add(k, new RenderedDocumentPage(k) { PreviewImagePath = path });
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // The previews are already saved when BuildDocumentMap paints the bookmarks, so
                // they show the edit highlighting but none of the hit-map colors.
                this.BuildDocumentMap(token);
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.OnPreviewDocumentRenderingError(ex);

                throw;
            }
        }

        /// <summary>
        /// Shows the boomark.
        /// </summary>
        /// <param name="bookmarkName">The bookmark name.</param>
        public void ShowBoomark(string bookmarkName)
        {
            // Hides only occurrences that belong to a mapped bookmark, whereas
            // ClearVisibleOccurences hides every occurrence on every page.
            foreach (var occurrence in this.colorMap.Values.SelectMany(ob => ob))
            {
                occurrence.IsVisible = false;
            }

            var boomrk = this.colorMap.Values.FirstOrDefault(ob => ob.Bookmark == bookmarkName);
            if (boomrk == null)
            {
                return;
            }
            foreach (var occurance in boomrk)
            {
                occurance.IsVisible = true;
            }
        }

        /// <summary>
        /// Shows the occurences.
        /// </summary>
        /// <param name="bookmarkName">The bookmark name.</param>
        public void ShowOccurences(string bookmarkName)
        {
            // Clears first, so a blank name leaves all occurrences hidden.
            this.ClearVisibleOccurences();
            if (string.IsNullOrWhiteSpace(bookmarkName))
            {
                return;
            }

            foreach (var p in this.GetOccurances(bookmarkName))
            {
                p.IsVisible = true;
            }
        }

        /// <summary>
        /// Shows the occurences.
        /// </summary>
        /// <param name="chapter">The chapter.</param>
        public void ShowOccurences(IBookmarkLinkContainer chapter)
        {
            // A null chapter or null bookmark list leaves all occurrences hidden.
            this.ClearVisibleOccurences();
            if ((chapter == null) || (chapter.Bookmarks == null))
            {
                return;
            }

            // Each bookmark name is looked up on its own; names without a mapping add nothing, and
            // a name listed twice just sets the same occurrences visible again.
            var occurrences = chapter.Bookmarks.Select(b => b.Name).SelectMany(this.GetOccurances);
            foreach (var p in occurrences)
            {
                p.IsVisible = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposeManaged"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposeManaged)
        {
            // The Disposed guard stops a second call from clearing state or deleting files again.
            if (this.Disposed)
            {
                return;
            }

            this.colorMap?.Clear();
            this.document = null;
            if (disposeManaged)
            {
                // Collects both images for every page; a page whose hit map was never rendered has
                // a null path, which the loop skips.
                var filePaths =
                    this.pages.Values.SelectMany(
                        p => new[] { p.PreviewImagePath, p.HitMapPath });
                foreach (var filePath in filePaths)
                {
                    if (string.IsNullOrEmpty(filePath))
                    {
                        continue;
                    }

                    // An IOException from a locked or missing file is ignored so the remaining
                    // files are still deleted.
                    try
                    {
                        var fileInfo = new FileInfo(filePath);
                        if (fileInfo.Exists)
                        {
                            fileInfo.Delete();
                        }
                    }
                    catch (IOException)
                    {
                        // ignore
                    }
                }
            }

            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// Groups the pixels inside area whose red and green are both 127 by their blue byte,
        /// scanning column by column and recording absolute image coordinates. Pixels of any other
        /// color are skipped, so an area without bookmark paint returns an empty map. The area must
        /// lie inside the image for GetPixel to succeed.
        /// </summary>
        private static Dictionary<byte, List<Pixel>> GetBlueColorsInArea(Rectangle area, Bitmap image)
        {
            var mapping = new Dictionary<byte, List<Pixel>>();
            for (var i = 0; i < area.Width; i++)
            {
                for (var j = 0; j < area.Height; j++)
                {
                    var x = i + area.X;
                    var y = j + area.Y;
                    var pixel = image.GetPixel(x, y);
                    if ((pixel.R != OTHER_COLOR_BYTE) || (pixel.G != OTHER_COLOR_BYTE))
                    {
                        continue;
                    }

                    if (!mapping.ContainsKey(pixel.B))
                    {
                        mapping.Add(pixel.B, new List<Pixel> { new Pixel(x, y) });
                        continue;
                    }

                    mapping[pixel.B].Add(new Pixel(x, y));
                }
            }

            return mapping;
        }

        /// <summary>
        /// A blob whose blue standard deviation is exactly 0 has a single color, so its mean blue
        /// is the code. Otherwise the most frequent blue value inside its rectangle wins.
        /// </summary>
        private static byte GetColorCode(Blob blob, Bitmap image)
        {
            if (blob.ColorStdDev.B == 0)
            {
                return blob.ColorMean.B;
            }

            return GetColorCode(blob.Rectangle, image);
        }

        private static byte GetColorCode(Rectangle area, Bitmap image)
        {
            // Picks the blue value with the most pixels. On an empty mapping, FirstOrDefault
            // yields a default pair whose key is 0.
            return GetBlueColorsInArea(area, image).OrderByDescending(b => b.Value.Count).FirstOrDefault().Key;
        }

        /// <summary>
        /// Because this is an iterator, the image is opened on first enumeration and released only
        /// when enumeration finishes; BuildDocumentMap therefore materializes the results with
        /// ToList.
        /// </summary>
        private static IEnumerable<Occurrence> GetOccurrences(int pageIndex, string coloredImagePath)
        {
            using (var aforgeImage = AForge.Imaging.Image.FromFile(coloredImagePath))
            {
                // Keeps pixels with R and G at 127 for any blue value and paints everything else
                // black, so the blob counter sees only bookmark paint.
                var blobFilter = new ColorFiltering
                {
                    Red = new IntRange(OTHER_COLOR_BYTE, OTHER_COLOR_BYTE),
                    Green = new IntRange(OTHER_COLOR_BYTE, OTHER_COLOR_BYTE),
                    Blue = new IntRange(0, 255),
                    FillColor = new RGB(0, 0, 0),
                    FillOutsideRange = true
                };

                blobFilter.ApplyInPlace(aforgeImage);
                // Discards blobs smaller than 5 by 5 pixels and returns the rest largest first.
                var blobCounter = new BlobCounter
                {
                    FilterBlobs = true,
                    MinWidth = 5,
                    MinHeight = 5,
                    ObjectsOrder = ObjectsOrder.Size
                };

                blobCounter.ProcessImage(aforgeImage);
                var blobs = blobCounter.GetObjectsInformation();
                // A blue standard deviation below 5 counts as one bookmark. A wider spread means
                // differently coded regions touch and were counted as one blob, so those blobs are
                // split below.
                var singleColocBlobs = blobs.Where(b => b.ColorStdDev.B < 5).ToArray();
                var mergedBlobs = blobs.Except(singleColocBlobs).ToArray();
                foreach (var blob in singleColocBlobs)
                {
                    yield return new Occurrence(GetColorCode(blob, aforgeImage), pageIndex, blob.Rectangle, new Vector(aforgeImage.Width, aforgeImage.Height));
                }

                foreach (var blob in mergedBlobs)
                {
                    // Splits a merged blob by blue value, drops values with 10 or fewer pixels and
                    // takes the bounding box of each remaining value. Example: pixels spanning x
                    // 12..30 and y 40..44 give the rectangle (12, 40, 18, 4).
                    var occurances = from cap in GetBlueColorsInArea(blob.Rectangle, aforgeImage)
                                     where cap.Value.Count > 10
                                     let minX = cap.Value.Min(p => p.X)
                                     let maxX = cap.Value.Max(p => p.X)
                                     let minY = cap.Value.Min(p => p.Y)
                                     let maxY = cap.Value.Max(p => p.Y)
                                     select new { cap.Key, cap.Value, minX, maxX, minY, maxY };
                    foreach (var o in occurances)
                    {
                        var rectangle = new Rectangle(o.minX, o.minY, o.maxX - o.minX, o.maxY - o.minY);
                        yield return new Occurrence(o.Key, pageIndex, rectangle, new Vector(aforgeImage.Width, aforgeImage.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the document map.
        /// </summary>
        /// <param name="token">The token.</param>
        private void BuildDocumentMap(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            var color = 0;
            this.colorMap.Clear();
            foreach (var bmk in this.document.Range.Bookmarks.OfType<Bookmark>())
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // Only editable bookmarks get a color; all others stay unpainted and never appear
                // in the hit map.
                if (!IBuHelper.IsEditableBookmark(bmk.Name))
                {
                    continue;
                }

                // Red and green fixed at 127 mark the paint, and the blue byte is the key stored
                // in colorMap.
                var drawColor = Color.FromArgb(OTHER_COLOR_BYTE, OTHER_COLOR_BYTE, color);
                bmk.Paint(drawColor);
                this.colorMap.Add(color, new OccurrencesOfBookmark(bmk.Name));
                // Blue codes step by 64 and wrap by subtracting 255, giving 0, 64, 128, 192, then
                // 256 - 255 = 1, 65, 129, 193, 2 and so on. This yields 256 distinct codes; after
                // 63 + 192 = 255, the next step returns to 64.
                color += 64;
                if (color > 255)
                {
                    color -= 255;
                }
            }

            // Layout is recomputed after painting so the hit maps show the new colors.
            this.document.UpdatePageLayout();
            var folder = TempFolderHelper.GetTempFolder();
            for (var k = 0; k < this.document.PageCount; k++)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var path = Path.Combine(folder, k + "_hitmap.png");

                // A low resolution keeps the pixel scan small. pages[k] must already exist, which
                // Refresh guarantees by creating one entry per page before calling this method.
                this.document.Save(path, new ImageSaveOptions(SaveFormat.Png) { PageCount = 1, PageIndex = k, Resolution = HIT_MAP_RESOLUTION });
                this.pages[k].HitMapPath = path;
            }

            // Counts pages in the dictionary's enumeration order; each page's count is used as the
            // page index of its occurrences.
            var index = 0;
            foreach (var page in this.pages.Values)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var results = GetOccurrences(index, page.HitMapPath).ToList();
                foreach (var occurrence in results)
                {
                    // Occurrences whose code has no bookmark are not added to any bookmark, yet
                    // they stay in the page list. They still hit-test and can be hidden, but they
                    // resolve to no name.
                    if (this.colorMap.ContainsKey(occurrence.ColorCode))
                    {
                        this.colorMap[occurrence.ColorCode].Add(occurrence);
                    }
                }

                page.Occurrences = results;
                index++;
            }
        }

        /// <summary>
        /// Absolute image coordinate of a matching pixel; the min and max of these give the
        /// bounding boxes for split blobs.
        /// </summary>
        private struct Pixel
        {
            /// <summary>
            /// The x
            /// </summary>
            public readonly int X;

            /// <summary>
            /// The y
            /// </summary>
            public readonly int Y;

            /// <summary>
            /// Initializes a new instance of the <see cref="Pixel" /> struct.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            public Pixel(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }
    }
}
