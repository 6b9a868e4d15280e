/*
 * Keeps a document's override list styles on StyleCollection, reusing its name search with its own
 * item factory and "OverrideListStyle" element name.
 */
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the collection of override list styles of a document.
    /// </summary>
    internal class OverrideListStyleCollection : Word.StyleCollection
    {
        internal OverrideListStyleCollection(WordDocument doc)
            : base(doc)
        {
        }

        public OverrideListStyle this[int index]
        {
            get { return (OverrideListStyle)InnerList[index]; }
        }

        /// <summary>
        /// Appends directly, without the null check and document ownership that StyleCollection.Add
        /// applies.
        /// </summary>
        internal int Add(OverrideListStyle style)
        {
            return InnerList.Add(style);
        }

        /// <summary>
        /// If the last style with that name is not an OverrideListStyle, null is returned.
        /// </summary>
        public OverrideListStyle FindOverrideByName(string name)
        {
            return FindByName(name) as OverrideListStyle;
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new OverrideListStyle(Document);
        }

        internal override string GetElementName()
        {
            return "OverrideListStyle";
        }
    }
}
