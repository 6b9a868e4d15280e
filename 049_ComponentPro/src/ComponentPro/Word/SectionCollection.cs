using System;

using ComponentPro.Word.XML;

namespace ComponentPro.Word
{
    /// <summary>
    /// Contains the collection of the document sections
    /// </summary>
    public class SectionCollection : NodeCollection
    {
        #region Public Properties

        /// <summary>
        /// Returns the Section at the index
        /// </summary>
        public Section this[int index]
        {
            // Returns null for an item that is not a Section.
            get{return this.InnerList[index] as Section;}
        }

        /// <summary>
        /// Return the the Section type
        /// </summary>
        protected override Type[] TypesOfElement
        {
            get { return elementTypes; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Create the section collection object
        /// </summary>
        public SectionCollection(WordDocument doc) : base(doc, doc) { }

        /// <summary>
        /// Built with no document and no owner.
        /// </summary>
        internal SectionCollection() : base(null, null) { }

        #endregion

        #region Public Methods         

        /// <summary>
        /// Add the section object to the collection
        /// </summary>
        /// <param name="section">section object</param>
        /// <returns>its index in collection</returns>
        public int Add(Section section)
        {
            return base.Add(section);
        }

        /// <summary>
        /// Return the index of section object in the collection
        /// </summary>
        public int IndexOf( Section section )
        {
            // Returns -1 when the section is not in the collection.
            return this.InnerList.IndexOf(section);
        }
        #endregion

        private static readonly Type[] elementTypes = new Type[] { typeof(Section) };
    }
}
