// Written from its callers (048/049's readers, writers, layout, mail merge and samples): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A section: its text body, headers and footers, and page setup.
    /// </summary>
    public partial class Section : WidgetBase, ICompositeNode
    {
        private NodeCollection childNodes;
        private Body body;
        private HeaderFooterManager headersFooters;
        private PageSetup pageSetup;
        private ColumnCollection columns;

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
        /// Gets the paragraphs of the section's body.
        /// </summary>
        public ParagraphCollection Paragraphs
        {
            get { return body.Paragraphs; }
        }

        /// <summary>
        /// Gets the tables of the section's body.
        /// </summary>
        public TableCollection Tables
        {
            get { return body.Tables; }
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
        /// Gets the page setup.
        /// </summary>
        public PageSetup PageSetup
        {
            get
            {
                if (pageSetup == null)
                {
                    pageSetup = new PageSetup(Document);
                    pageSetup.c_DNW(this);
                }
                return pageSetup;
            }
        }

        /// <summary>
        /// Gets the text columns.
        /// </summary>
        public ColumnCollection Columns
        {
            get { return columns ?? (columns = new ColumnCollection(this)); }
        }

        /// <summary>
        /// Gets or sets how the section starts (new page, new column, continuous ...).
        /// </summary>
        public SectionBreakType BreakType { get; set; } = SectionBreakType.NewPage;

        /// <summary>
        /// Gets or sets whether only the form fields of the section may be edited when the document is protected
        /// for forms.
        /// </summary>
        public bool ProtectedForForms { get; set; } = true;

        /// <summary>
        /// Gets or sets the direction of the section's text.
        /// </summary>
        public DocTextDirection TextDirection { get; set; }

        internal DocTextDirection c_XHY
        {
            get { return TextDirection; }
            set { TextDirection = value; }
        }

        /// <summary>
        /// The section properties as the .doc reader found them (a grpprl), written back where nothing changed them.
        /// </summary>
        internal byte[] c_AM2 { get; set; }

        /// <summary>
        /// Adds a text column of the width and spacing, and returns it.
        /// </summary>
        public Column AddColumn(float width, float spacing)
        {
            Column column = new Column(Document);
            column.Width = width;
            column.Space = spacing;
            Columns.Add(column);
            return column;
        }

        /// <summary>
        /// Gets the section's index in the document.
        /// </summary>
        internal int GetIndex()
        {
            return Document.Sections.IndexOf(this);
        }

        internal int GetItemIndex()
        {
            return GetIndex();
        }

        /// <summary>
        /// Accepts (true) or rejects the tracked changes of the body.
        /// </summary>
        internal void ApplyTrackedChanges(bool accept)
        {
            for (int i = body.ChildNodes.Count - 1; i >= 0; i--)
            {
                ((BodyItem)body.ChildNodes[i]).UpdateRevisions(accept);
            }
        }

        /// <summary>
        /// Tells whether the body has tracked changes.
        /// </summary>
        internal bool HasTrackedChanges()
        {
            foreach (BodyItem item in body.ChildNodes)
            {
                if (item.HasRevision())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Releases the formats of the body's items.
        /// </summary>
        internal void c_ZNB()
        {
            foreach (BodyItem item in body.ChildNodes)
            {
                item.Cleanup();
            }
        }

        /// <summary>
        /// Creates a copy of the section: its body, headers and footers, page setup and columns.
        /// </summary>
        public new Section Clone()
        {
            return (Section)c_NV1();
        }

        internal override object c_NV1()
        {
            Section section = (Section)base.c_NV1();
            section.childNodes = new NodeCollection(Document, section);
            section.body = (Body)body.c_NV1();
            section.childNodes.Add(section.body);
            section.headersFooters = headersFooters != null ? headersFooters.CloneFor(section) : null;
            section.pageSetup = null;
            if (pageSetup != null)
            {
                section.PageSetup.c_MMW(pageSetup);
            }
            section.columns = null;
            if (columns != null)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    section.Columns.Add(columns[i].CloneColumn());
                }
            }
            if (c_AM2 != null)
            {
                section.c_AM2 = (byte[])c_AM2.Clone();
            }
            return section;
        }

        internal override void c_WNW(WordDocument document, OwnerHolder owner)
        {
            base.c_WNW(document, owner);
            body.c_WNW(document, this);
            if (headersFooters != null)
            {
                foreach (HeaderFooter item in headersFooters.Existing())
                {
                    item.c_WNW(document, this);
                    NodeCollection.SetDocument(item, document);
                }
            }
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

        /// <summary>
        /// The parts the XML format keeps of a section: its page setup and its body.
        /// </summary>
        internal override void c_LU1()
        {
            c_K1A.SetStoreValue("page-setup", PageSetup);
            c_K1A.SetStoreValue("body", body);
        }
    }
}
