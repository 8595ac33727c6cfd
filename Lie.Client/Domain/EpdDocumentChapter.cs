/*
 * A named, numbered chapter that keeps an ordered, duplicate-free list of bookmark-link
 * containers, and Bookmarks filters that list down to BookmarkLink entries. Name and
 * IsVisibleInEditor raise a property-change notification only when the value actually differs.
 * Adding or removing contents raises none. The chapter itself always reports IsBookmark as false.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Lie.Client.Domain.Base;
using Talsara.UI;

#endregion

namespace Lie.Client.Domain
{
    public class EpdDocumentChapter : ObservableObject, IBookmarkLinkContainer
    {
        private readonly List<IBookmarkLinkContainer> contents;
        private bool isVisibleInEditor;

        private string name;

        public EpdDocumentChapter(string name, int chapterNumber)
        {
            // Whitespace-only names such as "  " are rejected too, though the exception thrown is
            // ArgumentNullException.
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            ChapterNumber = chapterNumber;

            // This goes through the property and the field starts false, so a change notification
            // fires during construction.
            IsVisibleInEditor = true;

            contents = new List<IBookmarkLinkContainer>();
        }

        public IEnumerable<BookmarkLink> Bookmarks
        {
            get
            {
                // The filter runs again on each enumeration, so later Add and Remove calls show up
                // and Heading2 entries are skipped.
                return Contents.OfType<BookmarkLink>();
            }
        }


        public int ChapterNumber { get; private set; }

        public IEnumerable<IBookmarkLinkContainer> Contents
        {
            get
            {
                // This returns the list itself typed as IEnumerable, not a copy.
                return contents;
            }
        }

        public bool IsBookmark
        {
            get
            {
                return false;
            }
        }

        public bool IsVisibleInEditor
        {
            get
            {
                return isVisibleInEditor;
            }

            set
            {
                if (isVisibleInEditor == value)
                {
                    return;
                }
                isVisibleInEditor = value;
                OnPropertyChanged(() => IsVisibleInEditor);
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            private set
            {
                if (name == value)
                {
                    return;
                }
                name = value;
                OnPropertyChanged(() => Name);
            }
        }

        /// <summary>
        ///  aggiunge un bookmark, un segnalibro
        /// </summary>
        public void Add(IBookmarkLinkContainer bookmark)
        {
            // Contains compares with Equals, so a repeated item is ignored and insertion order is
            // kept. Null is not rejected here.
            if (!contents.Contains(bookmark))
            {
                contents.Add(bookmark);
            }
        }

        public void Remove(BookmarkLink element)
        {
            if (element == null)
            {
                return;
            }
            if (contents.Contains(element))
            {
                contents.Remove(element);
            }
        }

        public void Remove(Heading2 element)
        {
            if (element == null)
            {
                return;
            }
            if (contents.Contains(element))
            {
                contents.Remove(element);
            }
        }

        public void RemoveRange(IEnumerable<IBookmarkLinkContainer> objects)
        {
            if (objects == null)
            {
                return;
            }
            // ToArray takes a snapshot, so passing Contents itself does not modify the list while
            // it is being enumerated.
            foreach (IBookmarkLinkContainer currentObj in objects.ToArray())
            {
                if (contents.Contains(currentObj))
                {
                    contents.Remove(currentObj);
                }
            }
        }
    }
}
