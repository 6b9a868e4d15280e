// Written from its callers (048/049's readers, writers, finders and layout): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A comment mark in a paragraph, and the text body it holds.
    /// </summary>
    public partial class Comment : ParagraphItem, ICompositeNode
    {
        private readonly Body body;

        public Comment(WordDocument doc) : base(doc)
        {
            body = new Body(doc, this);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Comment; }
        }

        /// <summary>
        /// Gets the comment's text body.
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
