namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of paragraphs in a Word document.
    /// </summary>
    public partial class ParagraphCollection : EntitySubsetCollection
    {
        /// <summary>
        /// Indexer.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Paragraph this[int index]
        {
            // A direct cast, so a non-paragraph item throws InvalidCastException.
            // TableCollection's indexer uses "as" and returns null instead.
            get { return (Paragraph)GetByIndex(index); }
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
        /// <param name="bodyItems">Collection of BodyItems that is the container.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public ParagraphCollection(BodyItemCollection bodyItems)
            : base(bodyItems, NodeType.Paragraph)
        {
        }
#endif

        /// <summary>
        /// Adds a Paragraph to the collection.
        /// </summary>
        /// <param name="paragraph">The Paragraph to add to the collection.</param>
        /// <returns>The position into which the new element was inserted</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Add(Paragraph paragraph)
        {
            // The document checks the paragraph first, so one it rejects never enters the
            // collection. Insert applies the same check.
            Document.CheckAllowedParagraph(paragraph);
            return AddEntity(paragraph);
        }
#endif

        /// <summary>
        /// Determines whether paragraph is in the collection.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public bool Contains(Paragraph paragraph)
        {
            return base.ContainsEntity(paragraph);
        }
#endif

        /// <summary>
        /// Inserts a Paragraph to the collection at a specified position.
        /// </summary>
        /// <param name="index">The position into which the new element was inserted.</param>
        /// <param name="paragraph">The Paragraph to insert.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Insert(int index, Paragraph paragraph)
        {
            Document.CheckAllowedParagraph(paragraph);
            InsertEntity(index, paragraph);
        }
#endif

        /// <summary>
        /// Gets the index in the collection of paragraph. 
        /// </summary>
        /// <returns>The index. -1 if paragraph not found.</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int IndexOf(Paragraph paragraph)
        {
            // Returns -1 when the paragraph is not in the collection.
            return IndexOfEntity(paragraph);
        }
#endif

        /// <summary>
        /// Removes a Paragraph from the collection.
        /// </summary>
        /// <param name="paragraph">The Paragraph to remove.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void Remove(Paragraph paragraph)
        {
            RemoveEntity(paragraph);
        }
#endif

        /// <summary>
        /// Removes the Paragraph at the specified index from the collection.
        /// </summary>
        /// <param name="index">The position where to remove the Paragraph.</param>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public void RemoveAt(int index)
        {
            RemoveEntityAt(index);
        }
#endif
    }
}
