namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of tables in a Word document.
    /// </summary>
    public partial class TableCollection : EntitySubsetCollection
    {
        /// <summary>
        /// Indexer.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Table this[int index]
        {
            // Returns null when the item at that position is not a Table.
            get { return GetByIndex(index) as Table; }
        }
#endif

        internal Body ParentBody
        {
            // Null when the owner is not a Body.
            get { return Owner as Body; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bodyItems">Collection of BodyItems that is the creator.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableCollection(BodyItemCollection bodyItems)
            : base(bodyItems, NodeType.Table)
        {
        }
#endif

        /// <summary>
        /// Adds a Table to the collection.
        /// </summary>
        /// <param name="table">The Table to add to the collection.</param>
        /// <returns>The position into which the new element was inserted</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Add(Table table)
        {
            // Unlike ParagraphCollection.Add, no document check runs before adding.
            return AddEntity(table);
        }
#endif

        /// <summary>
        /// Determines whether the collection contains a specific Table. 
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool Contains(Table table)
        {
            return ContainsEntity(table);
        }
#endif

        /// <summary>
        /// Gets the zero-based index in the collection of table. 
        /// </summary>
        /// <returns>Returns the zero-based index. -1 if table not found in collection.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int IndexOf(Table table)
        {
            return IndexOfEntity(table);
        }
#endif

        /// <summary>
        /// Inserts a Table to collection at a specified position.
        /// </summary>
        /// <param name="index">The position into which the new element was inserted.</param>
        /// <param name="table">The Table to insert.</param>
        /// <returns>The position into which the new table was inserted</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Insert(int index, Table table)
        {
            // Returns the position used, while ParagraphCollection.Insert returns nothing.
            return InsertEntity(index, table);
        }
#endif

        /// <summary>
        /// Removes a table from the collection.
        /// </summary>
        /// <param name="table">The Table to remove.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Remove(Table table)
        {
            // Removal is delegated to the subset base, which works on the underlying body items.
            RemoveEntity(table);
        }
#endif

        /// <summary>
        /// Removes the Table at the specified index in the collection.
        /// </summary>
        /// <param name="index">The position where to remove the Table.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void RemoveAt(int index)
        {
            RemoveEntityAt(index);
        }
#endif
    }
}
