using System;

using ComponentPro.Word.XML;

namespace ComponentPro.Word
{
    /// <summary>
    /// Contains the collection of the document sections
    /// </summary>
    public partial class SectionCollection : NodeCollection
    {
        #region Public Properties

        /// <summary>
        /// Returns the Section at the index
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public Section this[int index]
        {
            // Returns null for an item that is not a Section.
            get{return this.InnerList[index] as Section;}
        }
#endif

        /// <summary>
        /// Return the the Section type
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
        /// Create the section collection object
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public SectionCollection(WordDocument doc) : base(doc, doc) { }
#endif

        /// <summary>
        /// Built with no document and no owner.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        internal SectionCollection() : base(null, null) { }
#endif

        #endregion

        #region Public Methods         

        /// <summary>
        /// Add the section object to the collection
        /// </summary>
        /// <param name="section">section object</param>
        /// <returns>its index in collection</returns>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Add(Section section)
        {
            return base.Add(section);
        }
#endif

        /// <summary>
        /// Return the index of section object in the collection
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int IndexOf( Section section )
        {
            // Returns -1 when the section is not in the collection.
            return this.InnerList.IndexOf(section);
        }
#endif
        #endregion

        private static readonly Type[] elementTypes = new Type[] { typeof(Section) };
    }
}
