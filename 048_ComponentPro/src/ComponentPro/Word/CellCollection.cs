using System;





namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of contents in a table row in a Word document.
    /// </summary>
    public partial class CellCollection : NodeCollection
    {
        /// <summary>
        /// The base type check accepts only TableCell elements.
        /// </summary>
        private static readonly Type[] cellTypes = new Type[] {
                                                                   typeof(TableCell) };
        /// <summary>
        /// Indexer.
        /// </summary>
        public TableCell this[int index]
        {
            get { return InnerList[index] as TableCell; }
        }

        /// <summary>
        /// Gets the collection of element types allowed in a CellCollection.
        /// </summary>
        protected override Type[] TypesOfElement
        {
            get
            {
                return cellTypes;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">TableRow that is the owner of this CellCollection.</param>
        public CellCollection(TableRow owner)
            : base(owner.Document, owner)
        {
        }

        /// <summary>
        /// Adds TableCell to collection.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException
        /// thrown when cell is <c>null</c>.
        /// </exception>
        /// <exception cref="System.ArgumentException">ArgumentException
        ///  thrown when cell is unserializable node.
        /// </exception>
        public new int Add(TableCell cell)
        {
            // The owning row is marked dirty before the cell list changes. The same happens in
            // Insert, Remove and RemoveAt.
            MakeItDirty();
            return base.Add(cell);
        }

        /// <summary>
        /// Inserts TableCell into collection.
        /// </summary>
        /// <param name="index">Position into which the new TableCell will be
        /// be inserted.</param>
        /// <param name="cell">TableCell to be inserted.</param>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException
        /// thrown when cell is <c>null</c>.
        /// </exception>
        /// <exception cref="System.ArgumentException">ArgumentException
        ///  thrown when cell is unserializable node.
        /// </exception>
        public new void Insert(int index, TableCell cell)
        {
            MakeItDirty();
            base.Insert(index, cell);
        }

        /// <summary>
        /// Gets the index in the collection of TableCell. 
        /// </summary>
        public new int IndexOf(TableCell cell)
        {
            return base.IndexOf(cell);
        }

        /// <summary>
        /// Removes TableCell from collection.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException
        /// thrown when cell is <c>null</c>.
        /// </exception>
        /// <exception cref="System.ArgumentException">ArgumentException
        ///  thrown when cell is unserializable node or was not found in the
        ///  collection.
        /// </exception>
        public new void Remove(TableCell cell)
        {
            MakeItDirty();
            // remove the bookmark in this cell
            int cellIndex = cell.GetCellIndex();
            RemoveBookmark(cellIndex);
            base.Remove(cell);
        }

        /// <summary>
        /// Removes TableCell from collection found at the specified index.
        /// </summary>
        /// <param name="index">Index of TableCell to remove.</param>
        /// <exception cref="System.ArgumentOutOfRangeException">ArgumentOutOfRangeException
        ///  thrown when index is out of range.
        /// </exception>
        public new void RemoveAt(int index)
        {
            MakeItDirty();
            // remove the bookmark in this cell
            RemoveBookmark(index);
            base.RemoveAt(index);
        }

        /// <summary>
        /// A bookmark whose cell range covers the removed cell is deleted. One starting after it
        /// shifts left by one. Removing cell 2: range 1..3 is deleted, 4..5 becomes 3..4, and 0..1
        /// stays.
        /// </summary>
        private void RemoveBookmark(int index)
        {
            TableCell cell = this[index];
            WordDocument doc = cell.Document;
            for (int j = doc.Bookmarks.Count - 1; j >= 0; --j)
            {
                Bookmark bookmark = doc.Bookmarks[j];
                int curCell = cell.GetCellIndex();
                if (curCell >= bookmark.BookmarkStart.FirstCell &&
                    curCell <= bookmark.BookmarkStart.LastCell)
                {
                    doc.Bookmarks.Remove(bookmark);
                }
                else if (curCell < bookmark.BookmarkStart.FirstCell)
                {
                    --bookmark.BookmarkStart.FirstCell;
                    --bookmark.BookmarkStart.LastCell;
                }
            }
        }

        internal override string GetElementName()
        {
            return "cell";
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new TableCell(Document);
        }

        /// <summary>
        /// Makes this collection and underlying rows as dirty.
        /// </summary>
        private void MakeItDirty()
        {
            // Marks the row dirty only when the owner is a TableRow and the document is not being
            // filled by the serializer.
            if (OwnerNode != null && OwnerNode is TableRow && !OwnerNode.Document.FromSerializer)
                ((TableRow)OwnerNode).MakeItDirty();
        }
    }
}
