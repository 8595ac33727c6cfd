/*
 * Tests the private static RenderedDocument.GetOccurrences through reflection. It paints
 * colour-coded rectangles on a white 200×100 PNG in a temporary file and searches it as page index
 * 3. Every rectangle has red and green 127, and its blue channel is the code reported for each
 * occurrence. Bounds come back relative to the image size, so AssertBounds scales X and width by
 * 200, Y and height by 100, and allows a pixel or two of slack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using Lie.Client.Annotation;
using Lie.Client.Domain;
using Xunit;

namespace Lie.Tests.LieClient
{
    public class HitMapTests
    {
        [Fact]
        public void TheHitMapSearchFindsEachPaintedRegionWithItsColourCode()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_hitmap.png");
            using (var bitmap = new Bitmap(200, 100))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                // Two separate bookmarks, and two that touch and must be split by their blue code:
                // the box of the L-shaped one holds more of its neighbour's colour than its own.
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, 127, 0)), 10, 10, 30, 20);
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, 127, 64)), 60, 10, 40, 30);
                // The 192 bar spans x 10 to 110 and y 60 to 80. The two 128 strips paint over its
                // top three rows up to x 60 and its left three columns, which leaves 192 a box
                // from x 13 that is 97 wide.
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, 127, 192)), 10, 60, 100, 20);
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, 127, 128)), 10, 60, 50, 3);
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, 127, 128)), 10, 60, 3, 20);
                // Too small to count as a region.
                graphics.FillRectangle(new SolidBrush(Color.FromArgb(127, 127, 1)), 150, 10, 3, 3);
                bitmap.Save(path, ImageFormat.Png);
            }

            MethodInfo search = typeof(RenderedDocument).GetMethod("GetOccurrences", BindingFlags.NonPublic | BindingFlags.Static);
            // The arguments are the page index and the image path; each occurrence returns that
            // page index.
            var found = ((IEnumerable<Occurrence>)search.Invoke(null, new object[] { 3, path })).ToList();

            Assert.Equal(new[] { 0, 64, 128, 192 }, found.Select(o => o.ColorCode).OrderBy(c => c));
            Assert.All(found, o => Assert.Equal(3, o.PageIndex));
            AssertBounds(found.Single(o => o.ColorCode == 0), 10, 10, 30, 20);
            AssertBounds(found.Single(o => o.ColorCode == 64), 60, 10, 40, 30);
            AssertBounds(found.Single(o => o.ColorCode == 128), 10, 60, 50, 20);
            AssertBounds(found.Single(o => o.ColorCode == 192), 13, 60, 97, 20);
            // The relative point (0.4, 0.2) is pixel (80, 20), which lies inside code 64's 40×30
            // box at (60, 10).
            Assert.True(found.Single(o => o.ColorCode == 64).Contains(new System.Windows.Vector(0.4, 0.2)));
            File.Delete(path);
        }

        private static void AssertBounds(Occurrence occurrence, int x, int y, int width, int height)
        {
            Assert.InRange(occurrence.RelativeBounds.X * 200, x - 1, x + 1);
            Assert.InRange(occurrence.RelativeBounds.Y * 100, y - 1, y + 1);
            // Width and height may come out two pixels under or one over; positions may be one off
            // either way.
            Assert.InRange(occurrence.RelativeBounds.Width * 200, width - 2, width + 1);
            Assert.InRange(occurrence.RelativeBounds.Height * 100, height - 2, height + 1);
        }
    }
}
