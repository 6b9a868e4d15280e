using System;
using System.Collections.Generic;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class BookmarkStart : ParagraphItem, IMeasurableWidget, ILayoutWidget
    {
        // This copy's fields under its names: the other copy (049) declares them.
        private bool m_isCellGroupBookmark { get { return isCellGroupBookmark; } set { isCellGroupBookmark = value; } }
        private bool m_pendingRegistration { get { return pendingRegistration; } set { pendingRegistration = value; } }

        #region Public Members

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public override NodeType NodeType
        {
            get { return NodeType.BookmarkStart; }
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

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal int c_LRW
        {
            get { return m_offset; }
            set { m_offset = value; }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal int c_NRW
        {
            get { return m_length; }
            set { m_length = value; }
        }
#endif

        #endregion //Public Members

        private string m_name { get { return bookmarkName; } set { bookmarkName = value; } }
        /// <summary>
        /// Both fields start at -1 until something assigns them through c_LRW and c_NRW.
        /// </summary>
        private int m_offset { get { return firstColumn; } set { firstColumn = value; } }
        private int m_length { get { return lastColumn; } set { lastColumn = value; } }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal BookmarkStart(WordDocument document)
            : this(document, "")
        {
        }
#endif
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public BookmarkStart(WordDocument doc, string name)
            : base(doc)
        {
            c_YYM(name);
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal void c_YYM(string name)
        {
            // Hyphens become underscores, matching BookmarkEnd, so a start and an end created with
            // the same raw name still pair up by Name.
            m_name = name.Replace('-', '_');
        }
#endif

        /// <summary>
        /// With IsOutsideDocument set, registration is deferred until c_XNW. Otherwise the start registers with
        /// the document's bookmarks at once.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_VPW(Paragraph owner, int index)
        {
            base.c_VPW(owner, index);
            if (!IsOutsideDocument)
            {
                Document.Bookmarks.OnBookmarkStartAdded(this);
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
                BookmarkCollection bookmarks = Document.Bookmarks;
                Bookmark bookmark = bookmarks.FindByName(Name);
                if (bookmark != null)
                {
                    // The start is detached and the whole bookmark is removed from the collection.
                    // Any end that is still present then has no entry to find.
                    bookmark.ReplaceStartUnchecked(null);
                    bookmarks.Remove(bookmark);
                }
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override void c_XNW()
        {
            if (m_pendingRegistration)
            {
                Document.Bookmarks.OnBookmarkStartAdded(this);
                m_pendingRegistration = false;
            }
        }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal override object c_NV1()
        {
            BookmarkStart clone = (BookmarkStart)base.c_NV1();
            // A clone always registers later through c_XNW, never at the moment it is copied.
            clone.m_pendingRegistration = true;
            return clone;
        }
#endif

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            writer.WriteAttribute("type", ParagraphItemType.BookmarkStart);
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
            Document.Bookmarks.OnBookmarkStartAdded(this);
            // The flag is written only when true, so a missing key leaves it false.
            if (reader.HasAttribute("IsCellGroupBkmk")) { c_TVW = reader.ReadBoolean("IsCellGroupBkmk"); }
        }

        #region Write plan conversion

        #region Create Layout Info Node
        protected override void CreateLayoutInfo()
        {
            c_T41 = new BoxLayoutInfo(c_Q3A.A);
            // Unlike BookmarkEnd, the start marker's layout node also sets c_KF3.
            c_T41.c_KF3 = true;
        }

        #endregion Create Layout Info Node
        SizeF IMeasurableWidget.Measure(DocumentRenderer measurer)
        {
            return new SizeF { Height = measurer.MeasureString(" ", OwnerParagraph.ParagraphBreakFormat.Font, null).Height };
        }

        #endregion
    }
}
