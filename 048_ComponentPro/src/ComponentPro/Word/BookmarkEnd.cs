using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class BookmarkEnd : ParagraphItem, IMeasurableWidget, ILayoutWidget
    {
        // This copy's fields under its names: the other copy (049) declares them.
        private bool m_isCellGroupBookmark { get { return isCellGroupBookmark; } set { isCellGroupBookmark = value; } }
        private bool m_pendingRegistration { get { return pendingRegistration; } set { pendingRegistration = value; } }

        #region Public Members

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.BookmarkEnd; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public string Name
        {
            get { return m_name; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal bool c_TVW
        {
            get { return m_isCellGroupBookmark; }
            set { m_isCellGroupBookmark = value; }
        }
#endif

        #endregion //Public Members

        private string m_name { get { return bookmarkName; } set { bookmarkName = value; } }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal BookmarkEnd(WordDocument doc)
            : this(doc, "")
        {
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public BookmarkEnd(WordDocument document, string name)
            : base(document)
        {
            c_YYM(name);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal void c_YYM(string name)
        {
            // Hyphens become underscores, so "a-b" and "a_b" give the same name. A null name
            // throws here.
            m_name = name.Replace('-', '_');
        }
#endif

        /// <summary>
        /// With IsOutsideDocument set, registration is deferred until c_XNW. Otherwise the end registers with
        /// the document's bookmarks at once.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_VPW(Paragraph owner, int index)
        {
            base.c_VPW(owner, index);
            if (!IsOutsideDocument)
            {
                Document.Bookmarks.OnBookmarkEndAdded(this);
                m_pendingRegistration = false;
            }
            else
            {
                m_pendingRegistration = true;
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_WPW()
        {
            base.c_WPW();
            if (!IsOutsideDocument)
            {
                var bookmarks = Document.Bookmarks;
                Bookmark bookmark = bookmarks.FindByName(Name);
                if (bookmark != null)
                {
                    // Only the end marker is detached. The bookmark stays in the collection;
                    // removing the start is what removes it.
                    bookmark.c_ANW(null);
                }
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XNW()
        {
            if (m_pendingRegistration)
            {
                Document.Bookmarks.OnBookmarkEndAdded(this);
                m_pendingRegistration = false;
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {
            BookmarkEnd clone = (BookmarkEnd)base.c_NV1();
            // A clone always registers later through c_XNW, never at the moment it is copied.
            clone.m_pendingRegistration = true;
            return clone;
        }
#endif

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.BookmarkEnd);
            writer.WriteAttribute("BookmarkName", m_name);
            if (c_TVW)
            {
                writer.WriteAttribute("IsCellGroupBkmk", c_TVW);
            }
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            // The stored name is taken as it is, without going through c_YYM again. It is
            // registered right away, whatever IsOutsideDocument says.
            m_name = reader.c_YHE("BookmarkName");
            Document.Bookmarks.OnBookmarkEndAdded(this);
            // The flag is written only when true, so a missing key leaves it false.
            if (reader.HasAttribute("IsCellGroupBkmk")) { c_TVW = reader.ReadBoolean("IsCellGroupBkmk"); }
        }

        #region Write plan conversion
        #region Create Layout Info Node
        protected override void CreateLayoutInfo()
        {
            c_T41 = new BoxLayoutInfo(c_Q3A.A);
        }

        #endregion Create Layout Info Node
        SizeF IMeasurableWidget.Measure(DocumentRenderer measurer)
        {
            // The size has zero width and the height of one space in the paragraph-break font.
            return new SizeF { Height = measurer.MeasureString(" ", OwnerParagraph.ParagraphBreakFormat.Font, null).Height };
        }

        #endregion
    }
}
