using System;
using System.Collections.Generic;

using ComponentPro.Word.XML;

namespace ComponentPro.Word
{
    /// <summary>
    /// Contains the collection of the table rows
    /// </summary>
    public partial class TableRowCollection : NodeCollection
    {
        #region Public Properties

        /// <summary>
        /// Returns the TableRow at the index
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableRow this[int index]
        {
            // Returns null for an item that is not a TableRow. An index out of range still throws.
            get { return this.InnerList[index] as TableRow; }
        }
#endif

        /// <summary>
        /// Return the TableRow type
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
        /// Create the instance of the body item collection
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TableRowCollection(Table owner) : base(owner.Document, owner) { }
#endif
        #endregion

        #region Public Methods

        /// <summary>
        /// Add the new TableCell to the collection
        /// </summary>
        /// <param name="row">row to add</param>
        /// <returns>its index in collection</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new int Add(TableRow row)
        {
            // These methods hide the base methods with new. They run only through a
            // TableRowCollection reference, and unlike CellCollection they add no extra steps.
            return base.Add(row);
        }
#endif

        /// <summary>
        /// Insert the new TableCell to the collection
        /// </summary>
        /// <param name="row">row to add</param>
        /// <returns>its index in collection</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new void Insert(int index, TableRow row)
        {
            base.Insert(index, row);
        }
#endif

        /// <summary>
        /// Return the TableRow index
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new int IndexOf(TableRow row)
        {
            return base.IndexOf(row);
        }
#endif

        /// <summary>
        /// Remove the row from the collection
        /// </summary>
        /// <param name="row">row to remove</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public new void Remove(TableRow row)
        {
            base.Remove(row);
        }
#endif
        #endregion

        /// <summary>
        /// The only element type this collection reports.
        /// </summary>
        private static readonly Type[] elementTypes = new Type[] { typeof(TableRow) };
    }
}
