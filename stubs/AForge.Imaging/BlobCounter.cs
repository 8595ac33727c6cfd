// Stand-in for AForge.NET's BlobCounter: finds the blobs of an image, i.e. the 8-connected regions of pixels that are not black, and keeps their rectangles and colour statistics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    public class BlobCounter
    {
        private Blob[] blobs = new Blob[0];

        /// <summary>
        /// When true, blobs narrower than MinWidth or lower than MinHeight are dropped.
        /// </summary>
        public bool FilterBlobs { get; set; }

        public int MinWidth { get; set; } = 1;

        public int MinHeight { get; set; } = 1;

        public ObjectsOrder ObjectsOrder { get; set; }

        public void ProcessImage(Bitmap image)
        {
            int width = image.Width;
            int height = image.Height;
            // The image is always read through a 32 bpp ARGB lock, so this stub accepts any pixel
            // format. AForge instead throws an UnsupportedImageFormatException for formats it does
            // not handle.
            var pixels = ReadPixels(image);
            var visited = new bool[width * height];
            var found = new List<Blob>();
            var pending = new Stack<int>();

            for (var start = 0; start < visited.Length; start++)
            {
                if (visited[start] || !IsObject(pixels, start))
                {
                    continue;
                }

                int minX = width, minY = height, maxX = -1, maxY = -1, area = 0;
                var sum = new long[3];
                var sumOfSquares = new long[3];
                visited[start] = true;
                pending.Push(start);
                while (pending.Count > 0)
                {
                    var index = pending.Pop();
                    int x = index % width;
                    int y = index / width;
                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y);
                    maxY = Math.Max(maxY, y);
                    area++;
                    for (var channel = 0; channel < 3; channel++)
                    {
                        long value = pixels[index * 4 + channel];
                        sum[channel] += value;
                        sumOfSquares[channel] += value * value;
                    }

                    for (var dy = -1; dy <= 1; dy++)
                    {
                        for (var dx = -1; dx <= 1; dx++)
                        {
                            int nx = x + dx;
                            int ny = y + dy;
                            if (nx < 0 || ny < 0 || nx >= width || ny >= height)
                            {
                                continue;
                            }
                            var neighbour = ny * width + nx;
                            if (!visited[neighbour] && IsObject(pixels, neighbour))
                            {
                                visited[neighbour] = true;
                                pending.Push(neighbour);
                            }
                        }
                    }
                }

                var rectangle = new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
                if (FilterBlobs && (rectangle.Width < MinWidth || rectangle.Height < MinHeight))
                {
                    continue;
                }

                // Channels in memory order: blue, green, red.
                var mean = new int[3];
                var stdDev = new int[3];
                for (var channel = 0; channel < 3; channel++)
                {
                    mean[channel] = (int)((sum[channel] + area / 2) / area);
                    var variance = (double)(area * sumOfSquares[channel] - sum[channel] * sum[channel]) / ((double)area * area);
                    stdDev[channel] = Math.Min(255, (int)Math.Round(Math.Sqrt(variance)));
                }
                found.Add(new Blob(rectangle, area, Color.FromArgb(mean[2], mean[1], mean[0]), Color.FromArgb(stdDev[2], stdDev[1], stdDev[0])));
            }

            // Only ObjectsOrder.Size is applied here, sorting by pixel count. Every other order
            // leaves the blobs in scan order, unlike AForge, which also sorts by position for XY
            // and YX.
            blobs = ObjectsOrder == ObjectsOrder.Size ? found.OrderByDescending(b => b.Area).ToArray() : found.ToArray();
        }

        /// <summary>
        /// The blobs found by the last ProcessImage.
        /// </summary>
        public Blob[] GetObjectsInformation()
        {
            return (Blob[])blobs.Clone();
        }

        private static bool IsObject(byte[] pixels, int index)
        {
            var offset = index * 4;
            return pixels[offset] != 0 || pixels[offset + 1] != 0 || pixels[offset + 2] != 0;
        }

        /// <summary>
        /// The image's pixels as 32 bpp ARGB, rows packed without padding.
        /// </summary>
        private static byte[] ReadPixels(Bitmap image)
        {
            var pixels = new byte[image.Width * image.Height * 4];
            var data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var rowLength = image.Width * 4;
                for (var y = 0; y < image.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * rowLength, rowLength);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
            return pixels;
        }
    }
}
