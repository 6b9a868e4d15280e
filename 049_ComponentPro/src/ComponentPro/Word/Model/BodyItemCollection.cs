// Written from its callers (048/049): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// The paragraphs and tables of a text body, in order.
    /// </summary>
    public class BodyItemCollection : NodeCollection
    {
        private static readonly Type[] bodyItemTypes = new Type[] { typeof(BodyItem) };

        internal BodyItemCollection(Body body) : base(body.Document, body)
        {
        }

        /// <summary>
        /// Gets the paragraph or table at the index.
        /// </summary>
        public new BodyItem this[int index]
        {
            get { return (BodyItem)InnerList[index]; }
        }

        /// <summary>
        /// The body that holds the items.
        /// </summary>
        internal OwnerHolder c_BDG
        {
            get { return c_NLW; }
        }

        protected override Type[] TypesOfElement
        {
            get { return bodyItemTypes; }
        }

        /// <summary>
        /// In the XML format each item is a "paragraph" element, read back as a paragraph, or as a table where its
        /// "type" says so (a table writes it).
        /// </summary>
        internal override string GetElementName()
        {
            return "paragraph";
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            if (context.GetAttribute("type") == NodeType.Table.ToString())
                return new Table(Document);
            return new Paragraph(Document);
        }
    }
}
