namespace ComponentPro.Word
{
    /// <summary>
    /// This class represents a document bookmark.
    /// </summary>
    public partial class Bookmark
    {
        BookmarkStart start;
        BookmarkEnd end;

        /// <summary>
        /// Retrieves the name of the bookmark.
        /// </summary>
        public string Name
        {
            // Name comes from the start marker, so a bookmark built with a null start throws here.
            get { return start.Name; }
        }

        /// <summary>
        /// Returns the start marker of the bookmark.
        /// </summary>
        public BookmarkStart BookmarkStart
        {
            get { return start; }
        }

        /// <summary>
        /// Returns the end marker of the bookmark.
        /// </summary>
        public BookmarkEnd BookmarkEnd
        {
            // Null when the bookmark was built from a start marker alone and SetEnd has not been
            // called since.
            get { return end; }
        }

        /// <summary>
        /// Creates an instance of the <see cref="Bookmark"/> class used to provide
        /// access to a document bookmark.
        /// </summary>
        /// <param name="start">Specifies the start marker of the bookmark.</param>
        public Bookmark(BookmarkStart start) : this(start, null) { }

        /// <summary>
        /// Creates an instance of the <see cref="Bookmark"/> class used to provide
        /// access to a document bookmark.
        /// </summary>
        /// <param name="start">Specifies the start marker of the bookmark.</param>
        /// <param name="end">Specifies the end marker of the bookmark.</param>
        public Bookmark(BookmarkStart start, BookmarkEnd end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// Replacing the start marker also changes Name. No check ties the new marker to the
        /// current end.
        /// </summary>
        internal void SetStart(BookmarkStart startMarker)
        {
            start = startMarker;
        }

        internal void SetEnd(BookmarkEnd endMarker)
        {
            end = endMarker;
        }
    }
}
