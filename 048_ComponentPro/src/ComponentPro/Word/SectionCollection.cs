using System;





namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of sections in a Word document.
    /// </summary>
    public partial class SectionCollection : NodeCollection
    {
        /// <summary>
        /// Indexer.
        /// </summary>
        public Section this[int index]
        {
            get { return InnerList[index] as Section; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="doc">The document that is the owner of this SectionCollection.</param>
        public SectionCollection(WordDocument doc)
            : base(doc, doc)
        {
        }

        /// <summary>
        /// Document and owner are both null for this instance, so anything that relies on Document
        /// sees null.
        /// </summary>
        internal SectionCollection()
            : base(null, null)
        {
        }

        /// <summary>
        /// Adds a Section to collection.
        /// </summary>
        /// <param name="section">Section to add.</param>
        /// <exception cref="System.ArgumentNullException">ArgumentNullException thrown
        /// when section is <c>null</c>.</exception>
        /// <exception cref="System.ArgumentException">ArgumentException thrown
        ///  unsupported Section type.</exception>
        public new int Add(Section section)
        {
            // Hides the base Add to take a typed Section. The base validates the element against
            // sectionTypes.
            return base.Add(section);
        }

        /// <summary>
        /// Gets the index in the collection of section. 
        /// </summary>
        public int IndexOf(Section section)
        {
            // Searches InnerList directly and returns -1 when the section is absent.
            return InnerList.IndexOf(section);
        }

        /// <summary>
        /// The base type check accepts only Section elements.
        /// </summary>
        private static readonly Type[] sectionTypes = new Type[] { typeof(Section) };

        /// <summary>
        /// Gets the collection of element types allowed in a SectionCollection.
        /// </summary>
        protected override Type[] TypesOfElement
        {
            get { return sectionTypes; }
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new Section(Document);
        }

        internal override string GetElementName()
        {
            return "section";
        }
    }
}
