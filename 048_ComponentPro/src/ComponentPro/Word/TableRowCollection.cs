using System;





namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of table rows in a Word document Table.
    /// </summary>
    public partial class TableRowCollection : NodeCollection
    {
        /// <summary>
        /// The base type check accepts only TableRow elements.
        /// </summary>
        private static readonly Type[] rowTypes = new Type[] {
                                                                  typeof(TableRow) };
        /// <summary>
        /// Indexer.
        /// </summary>
        public TableRow this[int index]
        {
            get { return InnerList[index] as TableRow; }
        }

        /// <summary>
        /// Gets the collection of element types allowed in a TableRowCollection.
        /// </summary>
        protected override Type[] TypesOfElement
        {
            get { return rowTypes; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Table that is the owner of this TableRowCollection.</param>
        public TableRowCollection(Table owner)
            : base(owner.Document, owner)
        {
        }

        /// <summary>
        /// Adds TableRow to collection.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException
        /// thrown when row is <c>null</c>.
        /// </exception>
        /// <exception cref="System.ArgumentException">ArgumentException
        ///  thrown when row is unserializable node.
        /// </exception>
        public new int Add(TableRow row)
        {
            // These members hide the NodeCollection ones to take a typed TableRow. Unlike
            // CellCollection, none of them marks anything dirty.
            return base.Add(row);
        }

        /// <summary>
        /// Inserts TableRow into collection.
        /// </summary>
        /// <param name="index">Position into which the new TableRow will be 
        /// be inserted.</param>
        /// <param name="row">TableRow to be inserted.</param>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException
        /// thrown when row is <c>null</c>.
        /// </exception>
        /// <exception cref="System.ArgumentException">ArgumentException
        ///  thrown when row is unserializable node.
        /// </exception>
        public new void Insert(int index, TableRow row)
        {
            // Index range and row validity are checked by the base Insert.
            base.Insert(index, row);
        }

        /// <summary>
        /// Gets the index in the collection of TableRow. 
        /// </summary>
        public new int IndexOf(TableRow row)
        {
            return base.IndexOf(row);
        }

        /// <summary>
        /// Removes TableRow from collection.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException
        /// thrown when row is <c>null</c>.
        /// </exception>
        /// <exception cref="System.ArgumentException">ArgumentException
        ///  thrown when row is unserializable node or was not found in the
        ///  collection.
        /// </exception>
        public new void Remove(TableRow row)
        {
            // Throws ArgumentException when the row is not in the collection, per the base Remove.
            base.Remove(row);
        }

        internal override string GetElementName()
        {
            return "row";
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            // Each "row" element read creates an empty row bound to the document. Its cells are
            // filled afterwards.
            return new TableRow(Document);
        }
    }
}
