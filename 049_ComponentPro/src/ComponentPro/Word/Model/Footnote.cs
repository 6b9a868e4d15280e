// Written from its callers (048/049's readers, writers, finders and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A footnote mark in a paragraph, and the text body it holds.
    /// </summary>
    public partial class Footnote : ParagraphItem, ICompositeNode
    {
        private readonly Body body;

        public Footnote(WordDocument doc) : base(doc)
        {
            body = new Body(doc, this);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Footnote; }
        }

        /// <summary>
        /// Gets the footnote's text body.
        /// </summary>
        public Body Body
        {
            get { return body; }
        }

        /// <summary>
        /// Gets the body's paragraphs and tables.
        /// </summary>
        public NodeCollection ChildNodes
        {
            get { return body.ChildNodes; }
        }
    }
}
