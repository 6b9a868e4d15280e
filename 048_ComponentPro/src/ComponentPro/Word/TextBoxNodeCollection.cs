using System;



namespace ComponentPro.Word
{
    /// <summary>
    /// Represents a serializable collection of TextBox nodes of a document.
    /// </summary>
    internal class TextBoxNodeCollection : NodeCollection
    {
        /// <summary>
        /// The base type check accepts only TextBox elements.
        /// </summary>
        private static readonly Type[] textBoxTypes = new Type[] { typeof(TextBox) };

        public TextBox this[int index]
        {
            get { return (TextBox)InnerList[index]; }
        }

        /// <summary>
        /// Gets the collection of element types allowed in a TextBoxNodeCollection.
        /// </summary>
        protected override Type[] TypesOfElement
        {
            get { return textBoxTypes; }
        }

        public TextBoxNodeCollection(WordDocument doc)
            : base(doc, doc)
        {
        }

        /// <summary>
        /// Appends straight to InnerList, so the TypesOfElement check done by the base Add is not
        /// applied.
        /// </summary>
        public int Add(TextBox textBox)
        {
            return InnerList.Add(textBox);
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            // Text boxes read back are made through the document's paragraph item factory rather
            // than constructed here.
            return Document.CreateParagraphItem(ParagraphItemType.TextBox);
        }

        internal override string GetElementName()
        {
            return "textboxes";
        }
    }
}
