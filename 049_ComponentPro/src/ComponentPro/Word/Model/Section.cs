// Written from its callers (048/049's readers, writers, layout, mail merge and samples): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A section: its text body, headers and footers, and page setup.
    /// </summary>
    public partial class Section : WidgetBase, ICompositeNode
    {
        private readonly NodeCollection childNodes;
        private readonly Body body;
        private HeaderFooterManager headersFooters;

        public Section(WordDocument doc) : base(doc, null)
        {
            childNodes = new NodeCollection(doc, this);
            body = new Body(this);
            childNodes.Add(body);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Section; }
        }

        /// <summary>
        /// Gets the section's text body.
        /// </summary>
        public Body Body
        {
            get { return body; }
        }

        /// <summary>
        /// Gets the section's child nodes (its body).
        /// </summary>
        public NodeCollection ChildNodes
        {
            get { return childNodes; }
        }

        /// <summary>
        /// Gets the headers and footers.
        /// </summary>
        public HeaderFooterManager HeadersFooters
        {
            get { return headersFooters ?? (headersFooters = new HeaderFooterManager(this)); }
        }

        /// <summary>
        /// Appends an empty paragraph to the body, and returns it.
        /// </summary>
        public Paragraph AddParagraph()
        {
            Paragraph paragraph = new Paragraph(Document);
            body.Paragraphs.Add(paragraph);
            return paragraph;
        }

        /// <summary>
        /// Appends an empty table to the body, and returns it.
        /// </summary>
        public Table AddTable()
        {
            Table table = new Table(Document);
            body.Tables.Add(table);
            return table;
        }
    }
}
