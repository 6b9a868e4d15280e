using System;
using System.Collections.Generic;


using ComponentPro.Word;
using ComponentPro.Word.XML;

namespace ComponentPro.Word
{
    /// <summary>
    /// Contains the collection of the table cells
    /// </summary>
    public partial class CellCollection : NodeCollection
    {
        #region Public Properties

        /// <summary>
        /// Returns the TableCell at the index
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableCell this[int index]
        {
            get { return this.InnerList[index] as TableCell; }
        }
#endif

        /// <summary>
        /// Return the TableCell type
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        protected override Type[] TypesOfElement
        {
            get { return elementTypes; }
        }
#endif

        #endregion

        #region Constructors

        /// <summary>
        /// Create the cell collection object
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public CellCollection(TableRow owner) : base(owner.Document, owner) { }
#endif
        #endregion

        #region Public Methods

        /// <summary>
        /// Add the new TableCell to the collection
        /// </summary>
        /// <param name="cell">cell to add</param>
        /// <returns>its index in collection</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new int Add(TableCell cell)
        {
            // The row is prepared before the change. This is skipped while the document is
            // loading.
            this.PrepareCellsChange();
            return base.Add(cell);
        }
#endif

        /// <summary>
        /// Insert the new TableCell to the collection
        /// </summary>
        /// <param name="cell">cell to add</param>
        /// <returns>its index in collection</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new void Insert(int index, TableCell cell)
        {
            this.PrepareCellsChange();
            base.Insert(index, cell);
        }
#endif

        /// <summary>
        /// Return the TableCell index
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new int IndexOf(TableCell cell)
        {
            return base.IndexOf(cell);
        }
#endif

        /// <summary>
        /// Remove the cell from the collection
        /// </summary>
        /// <param name="cell">cell to remove</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new void Remove(TableCell cell)
        {
            // Bookmarks are handled before the cell leaves the collection, because
            // RemoveCellBookmarks looks the cell up by its index.
            PrepareCellsChange();

            //Remove bookmarks
            this.RemoveCellBookmarks(cell.GetCellIndex());

            base.Remove(cell);
        }
#endif

        /// <summary>
        /// Remove the cell from the collection
        /// </summary>
        /// <param name="index">cell index to remove</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new void RemoveAt(int index)
        {
            PrepareCellsChange();

            //Remove bookmarks
            this.RemoveCellBookmarks(index);

            base.RemoveAt(index);
        }
#endif
        #endregion

        #region Private Methods
        /// <summary>
        /// Goes from the last bookmark to the first, so removing one does not shift the ones not
        /// yet visited. Bookmarks whose column range covers the cell are removed, and those
        /// starting after it shift left. Example: removing cell 1 turns columns 3..4 into 2..3,
        /// removes 0..2, and leaves 0..0 as it is.
        /// </summary>
        private void RemoveCellBookmarks(int cellIndex)
        {
            TableCell cell = this[cellIndex];
            WordDocument document = cell.Document;
            for (int i = document.Bookmarks.Count - 1; i >= 0; i--)
            {
                Bookmark bookmark = document.Bookmarks[i];
                int position = cell.GetCellIndex();
                if (position >= bookmark.BookmarkStart.FirstColumnIndex && position <= bookmark.BookmarkStart.LastColumnIndex)
                {
                    document.Bookmarks.Remove(bookmark);
                }
                else if (position < bookmark.BookmarkStart.FirstColumnIndex)
                {
                    bookmark.BookmarkStart.FirstColumnIndex--;
                    bookmark.BookmarkStart.LastColumnIndex--;
                }
            }
        }

        private void PrepareCellsChange()
        {
            // Only a row owner is prepared, and never during loading.
            if (OwnerNode != null && OwnerNode is TableRow && !OwnerNode.Document.IsLoading)
            {
                (OwnerNode as TableRow).PrepareCellsChange();
            }
        }
        #endregion  

        /// <summary>
        /// The only element type this collection reports.
        /// </summary>
        private static readonly Type[] elementTypes = new Type[] { typeof(TableCell) };
    }
}
