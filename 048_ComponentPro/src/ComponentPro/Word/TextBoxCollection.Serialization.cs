using System;
using System.Data.OleDb;

namespace ComponentPro.Word
{
    partial class TextBoxCollection : NodeCollection
    {
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public int Add(TextBox currentText)
        {
            return c_ELW.Add(currentText);
        }
#endif

        /// <summary>
        /// The context argument is ignored; each new item is a text box paragraph item created by
        /// the owning document.
        /// </summary>
        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return Document.CreateParagraphItem(ParagraphItemType.TextBox);
        }

        internal override string GetElementName()
        {
            return "textboxes";
        }

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextBox this[int index]
        {
            // Throws InvalidCastException if the stored node at index is not a TextBox.
            get { return (TextBox)c_ELW[index]; }
        }
#endif

        /// <summary>
        /// Shared static array returned by TypesOfElement, so every collection reports the same
        /// single element type.
        /// </summary>
        private static readonly Type[] ElementTypes = new Type[] { typeof(TextBox) };

        protected override Type[] TypesOfElement
        {
            get { return ElementTypes; }
        }

        /// <summary>
        /// The document is passed to the base constructor as both of its arguments.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
        public TextBoxCollection(WordDocument doc)
            : base(doc, doc)
        { }
#endif
    }
}
