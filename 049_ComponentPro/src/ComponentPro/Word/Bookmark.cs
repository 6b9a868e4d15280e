namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a bookmark.
    /// </summary>
    public class Bookmark
    {
        /// <summary>
        /// Initializes a new instance of <see cref="Bookmark"/>.
        /// </summary>
        /// <param name="start"> bookmark start node. </param>
        public Bookmark(BookmarkStart start) : this(start, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="Bookmark"/>.
        /// </summary>
        /// <param name="start"> bookmark start node.</param>
        /// <param name="end"> bookmark end node .</param>
        public Bookmark(BookmarkStart start, BookmarkEnd end)
        {
            this.start = start;
            this.end = end;
        }

        #region Properties

        /// <summary>
        /// Gets the name of the bookmark.
        /// </summary>
        public string Name
        {
            get { return start.Name; }
        }

        /// <summary>
        /// Gets the bookmark start node.
        /// </summary>
        public BookmarkStart BookmarkStart
        {
            get { return start; }
        }

        /// <summary>
        /// Gets the bookmark end node.
        /// </summary>
        public BookmarkEnd BookmarkEnd
        {
            get { return end; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Replaces the node without checking that its name matches the current one.
        /// </summary>
        internal void c_UV1(BookmarkStart start)
        {
            this.start = start;
        }

        internal void c_ANW(BookmarkEnd end)
        {
            this.end = end;
        }

        #endregion

        #region Fields

        private BookmarkStart start;

        private BookmarkEnd end;

        #endregion
    }
}
