using ComponentPro.Word;

namespace ComponentPro.Word
{
    /// <summary>
    /// Contains the collection of paragraphs
    /// </summary>
    public partial class ParagraphCollection : EntitySubsetCollection
    {

        #region Public Properties

        /// <summary>
        /// Returns a paragraph at certain index
        /// </summary>
        public Paragraph this[int index]
        {
            // Unlike the base indexer, this does not check for an empty inner collection. It goes
            // straight to the cached lookup.
            get { return (Paragraph)this.GetByIndex(index); }
        }

        internal Body OwnerBody
        {
            get { return this.Owner as Body; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Create a new instance of paragraphs collection
        /// </summary>
        public ParagraphCollection(BodyItemCollection bodyItems) : base(bodyItems, NodeType.Paragraph) { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Add the paragraph to the collection
        /// </summary>
        /// <param name="paragraph">paragraph to add</param>
        /// <returns>position in document</returns>
        public int Add(Paragraph paragraph)
        {
            // Document initialization runs before AddEntity's null and type checks.
            this.Document._SetDefaultStyle(paragraph);
            // The result is count - 1, the paragraph's index among paragraphs.
            return this.AddEntity(paragraph);
        }

        /// <summary>
        /// Determine wheter the paragraph is already in collection or not
        /// </summary>
        /// <param name="paragraph">Paragraph to check in the collection</param>
        /// <returns>true if the paragraph is already in the collection, otherwise - false</returns>
        public bool Contains(Paragraph paragraph)
        {
            return this.ContainsEntity(paragraph);
        }

        /// <summary>
        /// Insert the paragraph into the body collection
        /// </summary>
        /// <param name="index">location to insert the paragraph into</param>
        /// <param name="paragraph">paragraph item to insert</param>
        public void Insert(int index, Paragraph paragraph)
        {
            this.Document._SetDefaultStyle(paragraph);
            // The value returned by InsertEntity is discarded.
            this.InsertEntity(index, paragraph);
        }

        /// <summary>
        /// Returns the paragraph index in the collection. If the paragraph is not in the 
        /// collection returns -1
        /// </summary>
        /// <param name="paragraph">paragraph to check</param>
        /// <returns>its position in the collection</returns>
        public int IndexOf(Paragraph paragraph)
        {
            // Returns -1 if absent. Throws for null or for a node that is not a paragraph.
            return this.IndexOfEntity(paragraph);
        }

        /// <summary>
        /// Remove the paragraph to the collection
        /// </summary>
        /// <param name="paragraph">paragraph item to remove</param>
        public void Remove(Paragraph paragraph)
        {
            this.RemoveEntity(paragraph);
        }

        /// <summary>
        /// Remove the paragraph to the collection at the specified index
        /// </summary>
        /// <param name="index">defines witch body will be removed</param>
        public void RemoveAt(int index)
        {
            this.RemoveEntityAt(index);
        }
        #endregion
    }
}
