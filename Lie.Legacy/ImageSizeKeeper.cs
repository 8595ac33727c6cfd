/*
 * Collects the <img> tags of an HTML string in document order, parses each one into an
 * ImageSizeKeeperItem, and hands the items out one at a time through PopImageSizeKeeperItem.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Talsara.Tools;

namespace Lie.Legacy
{
    public class ImageSizeKeeper
    {
        private Collection<ImageSizeKeeperItem> images;
        private int index = 0;

        public ImageSizeKeeper(string html)
        {
            CreateImageList(html);
        }

        /// <summary>
        /// Created lazily, so the list is empty rather than null for empty HTML.
        /// </summary>
        public Collection<ImageSizeKeeperItem> ImageSizeList => images ?? (images = new Collection<ImageSizeKeeperItem>());

        internal ImageSizeKeeperItem PopImageSizeKeeperItem()
        {
            // Returns null once every item has been handed out; the cursor only moves forward.
            if (ImageSizeList.Count <= index) return null;
            return images[index++];
        }

        private void CreateImageList(string strHtml)
        {
            if (string.IsNullOrEmpty(strHtml)) return;

            var regex = new Regex("<img[^>]*>", RegexOptions.IgnoreCase);

            foreach (Match match in regex.Matches(strHtml))
            {
                ImageSizeList.Add(new ImageSizeKeeperItem(match.Value));
            }
        }
    }
}
