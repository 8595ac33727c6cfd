/*
 * Represents a second-level heading as a chapter number, an index within that chapter and a name,
 * and collects the bookmark links that belong under it.
 */
using System.Collections.Generic;
using Lie.Client.Domain.Base;

namespace Lie.Client.Domain
{
    public class Heading2 : IBookmarkLinkContainer
    {
        #region Private Fields

        private readonly List<BookmarkLink> bookmarks = new List<BookmarkLink>();
        #endregion

        #region Public Constructors

        public Heading2(string name, int chapter, int h2Index)
        {
            Name = name;
            Chapter = chapter;
            H2Index = h2Index;
        }
        #endregion

        #region Public Properties

        public IEnumerable<BookmarkLink> Bookmarks => bookmarks;

        public int Chapter { get; private set; }
        /// <summary>
        /// For chapter 3 and index 2 this yields "3.2"; ToString uses the same form and appends a
        /// space and the name.
        /// </summary>
        public string ChapterAndIndex => $"{Chapter}.{H2Index}";

        public int H2Index { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return $"{Chapter}.{H2Index} {Name}";
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Appends the links in the given order, without checking for duplicates.
        /// </summary>
        public void AddRange(IEnumerable<BookmarkLink> links)
        {
            bookmarks.AddRange(links);
        }
        #endregion
    }
}
