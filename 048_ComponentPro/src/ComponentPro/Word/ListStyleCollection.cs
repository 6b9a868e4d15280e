using ComponentPro.Word.XML;
using System;




namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a collection of list styles defined in a document.
    /// </summary>
    public class ListStyleCollection : SerializableNodeCollection
    {
        /// <summary>
        /// Gets the IStyle at the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        public ListStyle this[int index]
        {
            get { return (ListStyle)InnerList[index]; }
        }

        /// <summary>
        /// Only the document is set; this collection has no owner node.
        /// </summary>
        internal ListStyleCollection(WordDocument doc)
            : base(doc, null)
        {
        }

        /// <summary>
        /// Adds a ListStyle to the ListStyleCollection.
        /// </summary>
        /// <param name="style">Style to add.</param>
        /// <returns>The position into which the new item was inserted</returns>
        public int Add(ListStyle style)
        {
            // Null is rejected. The list style's owner is set to the document before it is
            // appended.
            if (style == null)
                throw new ArgumentNullException("style");
            style.SetOwner(Document);
            return InnerList.Add(style);
        }

        /// <summary>
        /// Locate a ListStyle by its name.
        /// </summary>
        /// <param name="name">Name of the style.</param>
        /// <returns>Returns the ListStyle found or null.</returns>
        public ListStyle FindByName(string name)
        {
            // Shares the StyleCollection scan, so with repeated names the last match wins. A match
            // that is not a ListStyle gives null.
            ListStyle s = StyleCollection.GetItemByName(InnerList, name) as ListStyle;
            return s;
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return new ListStyle(Document);
        }

        internal override string GetElementName()
        {
            // Same element name as StyleCollection, so the element name alone does not tell the
            // two collections apart when reading.
            return "style";
        }
    }
}
