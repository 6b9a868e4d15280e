using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// An instance of this class marks the end of a bookmark location.
    /// </summary>
    public partial class BookmarkEnd : ParagraphItem
    {
        /// <summary>
        /// Set only through c_TVW; it is written on save only when true, and a missing key on load
        /// leaves it false.
        /// </summary>
        private bool isCellGroupBookmark;
        private string bookmarkName = "";
        private bool pendingRegistration;

        /// <summary>
        /// Gets the type of this node.
        /// </summary>
        public override NodeType NodeType
        {
            get
            {
                return NodeType.BookmarkEnd;
            }
        }

        /// <summary>
        /// Gets the name of this bookmark-end item.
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

        internal BookmarkEnd(WordDocument document)
            : this(document, "")
        {
        }

        /// <summary>
        /// Initializes a new instance of the BookmarkEnd class with the specified name.
        /// </summary>
        /// <param name="document">The WordDocument object that contains the bookmark (not the instance of the class).</param>
        /// <param name="name">The name of the bookmark.</param>
        public BookmarkEnd(WordDocument document, string name)
            : base(document)
        {
            c_YYM(name);
        }

        internal void c_YYM(string value)
        {
            // Hyphens become underscores, so "a-b" is stored and looked up as "a_b". A null name
            // throws here.
            bookmarkName = value.Replace('-', '_');
        }

        internal override void c_VPW(Paragraph owner, int index)
        {
            base.c_VPW(owner, index);
            // When IsOutsideDocument is set, registration is deferred to c_XNW instead of happening on
            // insertion.
            if (!IsOutsideDocument)
            {
                Document.Bookmarks.OnBookmarkEndAdded(this);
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
            // This only clears the end reference on the bookmark found by Name. The bookmark
            // itself stays in the collection until its BookmarkStart is removed.
            if (!IsOutsideDocument)
            {
                Bookmark bookmark = Document.Bookmarks.FindByName(Name);
                if (bookmark != null)
                {
                    bookmark.c_ANW(null);
                }
            }
        }

        internal override void c_XNW()
        {
            // The flag is cleared after registering, so repeated calls register only once.
            if (pendingRegistration)
            {
                Document.Bookmarks.OnBookmarkEndAdded(this);
                pendingRegistration = false;
            }
        }

        internal override object c_NV1()
        {
            BookmarkEnd clone = (BookmarkEnd)base.c_NV1();
            // A clone starts out unregistered. It is added to the bookmarks on insertion or by
            // c_XNW, never while detached.
            clone.pendingRegistration = true;
            return clone;
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.BookmarkEnd);
            writer.WriteAttribute("BookmarkName", Name);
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
            // This sets the name directly, so no hyphen replacement is applied to loaded names.
            bookmarkName = reader.c_YHE("BookmarkName");
            // Loading registers immediately, whatever the state of IsOutsideDocument.
            Document.Bookmarks.OnBookmarkEndAdded(this);
            if (reader.HasAttribute("IsCellGroupBkmk"))
            {
                c_TVW = reader.ReadBoolean("IsCellGroupBkmk");
            }
        }
#endif
    }
}
