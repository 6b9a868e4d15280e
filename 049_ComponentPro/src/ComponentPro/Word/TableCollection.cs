using ComponentPro.Word.XML;

namespace ComponentPro.Word
{
    /// <summary>
    /// Contains the collection of the tables
    /// </summary>
    public partial class TableCollection : EntitySubsetCollection
    {
        #region Public Properties

        /// <summary>
        /// Returns the Table at the index
        /// </summary>
        public Table this[int index]
        {
            // Returns null for an item that is not a Table. There is no empty check, unlike the
            // base indexer.
            get { return this.GetByIndex(index) as Table; }
        }

        internal Body OwnerBody
        {
            get { return this.Owner as Body; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Create the instance of the table collection
        /// </summary>
        public TableCollection(BodyItemCollection bodyItems) : base(bodyItems, NodeType.Table) { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Add the table to the collection
        /// </summary>
        /// <param name="table">table to add</param>
        /// <returns>its index in collection</returns>
        public int Add(Table table)
        {
            // Unlike paragraphs, tables get no document initialization before being added.
            return this.AddEntity(table);
        }

        /// <summary>
        /// Determine wheter the table is already in collection or not
        /// </summary>
        /// <param name="table">table to check in the collection</param>
        /// <returns>true if the table is already in the collection, otherwise - false</returns>
        public bool Contains(Table table)
        {
            return this.ContainsEntity(table);
        }

        /// <summary>
        /// Return the index of the table
        /// </summary>
        /// <param name="table">table to look for</param>
        /// <returns>its position in the collection</returns>
        public int IndexOf(Table table)
        {
            return this.IndexOfEntity(table);
        }

        /// <summary>
        /// Insert the table into the body collection
        /// </summary>
        /// <param name="index">location to insert the table into</param>
        /// <param name="table">body item to insert</param>
        /// <returns>index of inserted table. -1 if not inserted</returns>
        public int Insert(int index, Table table)
        {
            // Returns GetRealIndex(index) + 1. Example: with tables at inner positions 0 and 3,
            // index 1 gives 3 and returns 4. An index past the last table gives -1 and returns 0.
            return this.InsertEntity(index, table);
        }

        /// <summary>
        /// Remove the table to the collection
        /// </summary>
        /// <param name="table">table item to remove</param>
        public void Remove(Table table)
        {
            this.RemoveEntity(table);
        }

        /// <summary>
        /// Remove the table to the collection at the specified index
        /// </summary>
        /// <param name="index">defines witch body will be removed</param>
        public void RemoveAt(int index)
        {
            // The index counts tables only and is mapped to the inner position before removal.
            this.RemoveEntityAt(index);
        }
        #endregion
    }
}
