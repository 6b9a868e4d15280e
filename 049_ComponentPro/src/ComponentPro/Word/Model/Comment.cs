// Written from its callers (048/049's readers, writers, finders and layout): no part holds it.
using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// A comment mark in a paragraph, and the text body it holds.
    /// </summary>
    public partial class Comment : ParagraphItem, ICompositeNode
    {
        private Body body;
        private readonly CommentFormat format;
        private readonly List<ParagraphItem> commentedItems = new List<ParagraphItem>();

        public Comment(WordDocument doc) : base(doc)
        {
            body = new Body(doc, this);
            format = new CommentFormat();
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
        /// Gets the comment's author, initials, date and id.
        /// </summary>
        public CommentFormat Format
        {
            get { return format; }
        }

        /// <summary>
        /// Gets the items of the paragraph the comment is about.
        /// </summary>
        internal List<ParagraphItem> CommentedItems
        {
            get { return commentedItems; }
        }

        /// <summary>
        /// Gets or sets the whole body items the comment is about, where it is about more than part of a
        /// paragraph.
        /// </summary>
        internal TextBodyPart CommentedBody { get; set; }

        /// <summary>
        /// Gets or sets whether the comment is marked by comment marks (a range) rather than at one point.
        /// </summary>
        internal bool IsMarkupComment { get; set; }

        /// <summary>
        /// The comment joined a paragraph: the document's comments take it.
        /// </summary>
        internal override void c_VPW(Paragraph owner, int position)
        {
            base.c_VPW(owner, position);
            if (!Document.Comments.InnerList.Contains(this))
            {
                Document.Comments.Add(this);
            }
        }

        /// <summary>
        /// The comment leaves its paragraph, and the document's comments.
        /// </summary>
        internal override void c_WPW()
        {
            base.c_WPW();
            Document.Comments.InnerList.Remove(this);
        }

        /// <summary>
        /// Copies the comment with a copy of its body.
        /// </summary>
        internal override object c_NV1()
        {
            Comment copy = (Comment)base.c_NV1();
            copy.body = (Body)body.c_NV1();
            copy.body.c_DNW(copy);
            return copy;
        }

        internal override void c_WNW(WordDocument document, OwnerHolder owner)
        {
            base.c_WNW(document, owner);
            body.c_WNW(document, this);
            body.c_U7Q = document;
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
