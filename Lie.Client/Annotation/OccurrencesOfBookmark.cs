using System.Collections.Generic;
using System.Linq;

namespace Lie.Client.Annotation
{
    /// <summary>
    /// The areas of all pages that belong to one bookmark, in page order.
    /// </summary>
    public class OccurrencesOfBookmark : List<Occurrence>
    {
        public OccurrencesOfBookmark(string bookmark)
        {
            Bookmark = bookmark;
        }

        public string Bookmark { get; private set; }

        /// <summary>
        /// Where the bookmark first shows in the document, counted in pages: the page index plus
        /// the relative top of its first area, e.g. 2.25 for a quarter down the third page. Null
        /// when it shows nowhere.
        /// </summary>
        public double? FirstPosition
        {
            get
            {
                var first = this.OrderBy(o => o.PageIndex).ThenBy(o => o.RelativeBounds.Top).FirstOrDefault();
                if (first == null)
                {
                    return null;
                }
                return first.PageIndex + first.RelativeBounds.Top;
            }
        }
    }
}
