/*
 * Derives display sizing for a single HTML <img> tag. Ratio is the width-to-height ratio of the
 * image file the tag refers to, and Scale is the requested width as a fraction of the available
 * width, capped at 1. ParseString does all the work in the constructor. Any exception is logged
 * and swallowed, so values not yet set by then stay null.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Talsara.Tools;
using Shared.Logging;

namespace Lie.Legacy
{
    public class ImageSizeKeeperItem
    {
        /// <summary>
        /// Set when the tag carries class="imagewide"; such images are measured against the full
        /// width instead of the text column.
        /// </summary>
        private bool isWideImage;
        private double? ratio;
        private double? scale;

        public ImageSizeKeeperItem(string html)
        {
            ParseString(html);
        }

        public double? Ratio => ratio;

        public double? Scale => scale;

        private void ParseString(string html)
        {
            if (string.IsNullOrWhiteSpace(html)) return;

            try
            {
                isWideImage = html.Contains("class=\"imagewide\"");

                var imageDictionary = HtmlHelper.GetImages(html);
                var keyValuePair = imageDictionary.FirstOrDefault();
                // Only the first entry of HtmlHelper.GetImages is used, and its value is treated
                // as a file path; a missing entry or value aborts parsing.
                if (string.IsNullOrWhiteSpace(keyValuePair.Key) || string.IsNullOrWhiteSpace(keyValuePair.Value))
                {
                    throw new InvalidOperationException("Der string enthält kein Logo!");
                }

                var imageFileInfo = new FileInfo(keyValuePair.Value);
                if (!imageFileInfo.Exists)
                {
                    throw new FileNotFoundException(string.Format("Das gesuchte Bild {0} ist nicht vorhanden!", keyValuePair.Value));
                }

                if (imageFileInfo.Length < 1)
                {
                    throw new FileNotFoundException(string.Format("Das gesuchte Bild {0} hat die Größe 0!", keyValuePair.Value));
                }

                // Example: a 400 by 200 pixel file gives a Ratio of 2.0.
                using (var bitmap = (Bitmap)Image.FromFile(keyValuePair.Value))
                {
                    ratio = (double)bitmap.Width / bitmap.Height;
                }

                // First choice is a percentage width inside a style attribute; the greedy .* makes
                // the last matching width: ...% in the tag win. Example: width: 80% gives 0.8, or
                // 0.4 for a wide image, whose divisor is 200.
                var widthRegex = new Regex("style=\".*width:\\s*(\\d*\\.?\\d*)%", RegexOptions.IgnoreCase);
                var widthMatch = widthRegex.Match(html);
                double d;
                if (widthMatch.Success && double.TryParse(widthMatch.Groups[1].Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                {
                    scale = d / (isWideImage ? 200 : 100);
                }

                if (!scale.HasValue)
                {
                    // Second choice: a pixel width in the style, divided by the full-width or
                    // text-column constant.
                    var widthRegexPixels = new Regex("style=\".*width:\\s*(\\d*\\.?\\d*)px", RegexOptions.IgnoreCase);
                    var widthMatchPixels = widthRegexPixels.Match(html);
                    double dpx;
                    if (widthMatchPixels.Success && double.TryParse(widthMatchPixels.Groups[1].Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dpx))
                    {
                        scale = dpx / (isWideImage ? GlobalConstants.HtmlFullWidth : GlobalConstants.HtmlTextColumnWidth);
                    }
                }

                if (!scale.HasValue)
                {
                    // Last choice: a plain width attribute, read as pixels against the same
                    // constants.
                    var widthRegexLegacy = new Regex(".*width=\"\\s*(\\d*\\.?\\d*)\"", RegexOptions.IgnoreCase);
                    var widthMatchLegacy = widthRegexLegacy.Match(html);
                    double dpxL;
                    if (widthMatchLegacy.Success && double.TryParse(widthMatchLegacy.Groups[1].Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out dpxL))
                    {
                        scale = dpxL / (isWideImage ? GlobalConstants.HtmlFullWidth : GlobalConstants.HtmlTextColumnWidth);
                    }
                }

                if (scale.HasValue)
                {
                    // Caps oversize requests, e.g. width: 150% becomes 1.0; when no width is
                    // found, Scale stays null.
                    scale = Math.Min(scale.Value, 1.0);
                }
            }
            catch (Exception ex)
            {
                ClientEventSource.Log.OnImageSizeKeeperStuffFailed(ex);
            }
        }
    }
}
