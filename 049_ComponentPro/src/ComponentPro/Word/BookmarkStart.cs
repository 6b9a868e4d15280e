using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// An instance of this class marks the start of a bookmark location.
    /// </summary>
    public partial class BookmarkStart : ParagraphItem
    {
        private bool isCellGroupBookmark;
        private string bookmarkName = "";
        /// <summary>
        /// Both column fields start at -1 and are neither saved nor loaded by this class.
        /// </summary>
        private int firstColumn = -1;
        private int lastColumn = -1;
        private bool pendingRegistration;

        /// <summary>
        /// Gets the type of this node.
        /// </summary>
        public override NodeType NodeType
        {
            get
            {
                return NodeType.BookmarkStart;
            }
        }

        /// <summary>
        /// Gets the name of this bookmark-start item.
        /// </summary>
        public string Name
        {
            get { return bookmarkName; }
        }

        internal bool c_TVW
        {
            get { return isCellGroupBookmark; }
            set { isCellGroupBookmark = value; }
        }

        internal int c_LRW
        {
            get { return firstColumn; }
            set { firstColumn = value; }
        }

        internal int c_NRW
        {
            get { return lastColumn; }
            set { lastColumn = value; }
        }

        internal BookmarkStart(WordDocument document) 
            : this(document, "")
        {
        }

        /// <summary>
        /// Initializes a new instance of the BookmarkStart class with the specified name.
        /// </summary>
        /// <param name="doc">The WordDocument object that contains the bookmark (not the instance of the class).</param>
        /// <param name="name">The name of the bookmark.</param>
        public BookmarkStart(WordDocument doc, string name)
            : base(doc)
        {
            c_YYM(name);
        }

        internal void c_YYM(string value)
        {
            // Hyphens become underscores, so "a-b" is stored and looked up as "a_b". A null name
            // throws here, including from the public constructor.
            bookmarkName = value.Replace('-', '_');
        }

        internal override void c_VPW(Paragraph owner, int index)
        {
            base.c_VPW(owner, index);
            // When IsOutsideDocument is set, registration waits for c_XNW instead of happening on insertion.
            if (!IsOutsideDocument)
            {
                Document.Bookmarks.OnBookmarkStartAdded(this);
                pendingRegistration = false;
            }
            else
            {
                pendingRegistration = true;
            }
        }

        internal override void c_WPW()
        {
            base.c_WPW();
            // Removing the start both clears the start reference and removes the whole bookmark
            // from the collection. Removing a BookmarkEnd only clears its end reference.
            if (!IsOutsideDocument)
            {
                BookmarkCollection bookmarks = Document.Bookmarks;
                Bookmark bookmark = bookmarks.FindByName(Name);
                if (bookmark != null)
                {
                    bookmark.ReplaceStartUnchecked(null);
                    bookmarks.Remove(bookmark);
                }
            }
        }

        internal override void c_XNW()
        {
            // The flag is cleared after registering, so repeated calls add the start only once.
            if (pendingRegistration)
            {
                Document.Bookmarks.OnBookmarkStartAdded(this);
                pendingRegistration = false;
            }
        }

        internal override object c_NV1()
        {
            BookmarkStart clone = (BookmarkStart)base.c_NV1();
            // A clone starts out unregistered. It is registered on insertion or by c_XNW, so a
            // detached copy never collides with the original's name.
            clone.pendingRegistration = true;
            return clone;
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.BookmarkStart);
            writer.WriteAttribute("BookmarkName", Name);
            // IsCellGroupBkmk is written only when true; on load an absent key leaves it false.
            if (c_TVW)
            {
                writer.WriteAttribute("IsCellGroupBkmk", c_TVW);
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // The loaded name bypasses c_YYM, so hyphens are kept as read.
            bookmarkName = reader.c_YHE("BookmarkName");
            // Loading registers immediately, whatever the state of IsOutsideDocument.
            Document.Bookmarks.OnBookmarkStartAdded(this);
            if (reader.HasAttribute("IsCellGroupBkmk"))
            {
                c_TVW = reader.ReadBoolean("IsCellGroupBkmk");
            }
        }
#endif
    }
}
