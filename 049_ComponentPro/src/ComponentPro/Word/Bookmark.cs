namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a bookmark.
    /// </summary>
    public partial class Bookmark
    {
        /// <summary>
        /// Initializes a new instance of <see cref="Bookmark"/>.
        /// </summary>
        /// <param name="start"> bookmark start node. </param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Bookmark(BookmarkStart start) : this(start, null)
        {
        }
#endif

        /// <summary>
        /// Initializes a new instance of <see cref="Bookmark"/>.
        /// </summary>
        /// <param name="start"> bookmark start node.</param>
        /// <param name="end"> bookmark end node .</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Bookmark(BookmarkStart start, BookmarkEnd end)
        {
            this.start = start;
            this.end = end;
        }
#endif

        #region Properties

        /// <summary>
        /// Gets the name of the bookmark.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public string Name
        {
            get { return start.Name; }
        }
#endif

        /// <summary>
        /// Gets the bookmark start node.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public BookmarkStart BookmarkStart
        {
            get { return start; }
        }
#endif

        /// <summary>
        /// Gets the bookmark end node.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public BookmarkEnd BookmarkEnd
        {
            get { return end; }
        }
#endif

        #endregion

        #region Internal Methods

        /// <summary>
        /// Replaces the node without checking that its name matches the current one.
        /// </summary>
        internal void ReplaceStartUnchecked(BookmarkStart start)
        {
            this.start = start;
        }

        internal void c_ANW(BookmarkEnd end)
        {
            this.end = end;
        }

        #endregion

        #region Fields

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private BookmarkStart start;
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        private BookmarkEnd end;
#endif

        #endregion
    }
}
