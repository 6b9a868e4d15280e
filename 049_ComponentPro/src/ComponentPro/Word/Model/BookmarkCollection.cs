// Written from its callers (048/049): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// The document's bookmarks: each joins a bookmark start and end of one name.
    /// </summary>
    public class BookmarkCollection : CollectionImpl
    {
        internal BookmarkCollection(WordDocument doc) : base(doc, doc)
        {
        }

        /// <summary>
        /// Gets the bookmark at the index.
        /// </summary>
        public Bookmark this[int index]
        {
            get { return (Bookmark)InnerList[index]; }
        }

        /// <summary>
        /// Gets the bookmark of the name (case-insensitive), or null.
        /// </summary>
        public Bookmark this[string name]
        {
            get { return FindByName(name); }
        }

        /// <summary>
        /// Gets the bookmark of the name (case-insensitive), or null.
        /// </summary>
        public Bookmark FindByName(string name)
        {
            foreach (Bookmark bookmark in InnerList)
            {
                if (string.Compare(bookmark.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return bookmark;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes a bookmark with its start and end.
        /// </summary>
        public void Remove(Bookmark bookmark)
        {
            InnerList.Remove(bookmark);
            if (bookmark.BookmarkStart != null)
            {
                bookmark.BookmarkStart.c_BLW();
            }
            if (bookmark.BookmarkEnd != null)
            {
                bookmark.BookmarkEnd.c_BLW();
            }
        }

        /// <summary>
        /// Removes the bookmark at the index.
        /// </summary>
        public void RemoveAt(int index)
        {
            Remove(this[index]);
        }

        /// <summary>
        /// Removes every bookmark.
        /// </summary>
        public void Clear()
        {
            while (Count > 0)
            {
                RemoveAt(Count - 1);
            }
        }

        /// <summary>
        /// A bookmark start joined the document: its bookmark is made, or takes the start.
        /// </summary>
        internal void OnBookmarkStartAdded(BookmarkStart start)
        {
            Bookmark bookmark = FindByName(start.Name);
            if (bookmark == null)
            {
                InnerList.Add(new Bookmark(start));
            }
            else
            {
                bookmark.SetStart(start);
            }
        }

        /// <summary>
        /// A bookmark end joined the document: the bookmark of its name takes it.
        /// </summary>
        internal void OnBookmarkEndAdded(BookmarkEnd end)
        {
            Bookmark bookmark = FindByName(end.Name);
            if (bookmark != null)
            {
                bookmark.SetEnd(end);
            }
        }
    }
}
