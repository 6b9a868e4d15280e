// Written from its callers (048/049): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// The items of a paragraph (text ranges, fields, pictures, breaks, marks ...), in order.
    /// </summary>
    public class ParagraphItemCollection : NodeCollection
    {
        private static readonly Type[] paragraphItemTypes = new Type[] { typeof(ParagraphItem) };

        internal ParagraphItemCollection(Paragraph owner) : base(owner.Document, owner)
        {
        }

        /// <summary>
        /// Gets the item at the index.
        /// </summary>
        public new ParagraphItem this[int index]
        {
            get { return (ParagraphItem)InnerList[index]; }
        }

        /// <summary>
        /// Removes the item at the index.
        /// </summary>
        internal void RemoveItemAt(int index)
        {
            RemoveAt(index);
        }

        internal override void OnInserted(int index, Node node)
        {
            Paragraph paragraph = (Paragraph)OwnerNode;
            ((ParagraphItem)node).c_VPW(paragraph, index > 0 ? paragraph[index - 1].c_UPW : 0);
        }

        internal override void OnRemoving(int index, Node node)
        {
            ((ParagraphItem)node).c_WPW();
        }

        protected override Type[] TypesOfElement
        {
            get { return paragraphItemTypes; }
        }

        /// <summary>
        /// In the XML format each item is an "item" element: its "type" attribute (a ParagraphItemType, which the
        /// items other than text ranges write) tells what the reader creates; a text range writes none.
        /// </summary>
        internal override string GetElementName()
        {
            return "item";
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            string type = context.GetAttribute("type");
            return Document.CreateParagraphItem(type == null ? ParagraphItemType.TextRange
                : (ParagraphItemType)Enum.Parse(typeof(ParagraphItemType), type));
        }
    }
}
