// Written from its callers (048/049): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// The document's comments, in the order they were added.
    /// </summary>
    public class CommentsCollection : CollectionImpl
    {
        internal CommentsCollection(WordDocument doc) : base(doc, doc)
        {
        }

        /// <summary>
        /// Gets the comment at the index.
        /// </summary>
        public Comment this[int index]
        {
            get { return (Comment)InnerList[index]; }
        }

        /// <summary>
        /// Adds a comment, and returns its index.
        /// </summary>
        public int Add(Comment comment)
        {
            return InnerList.Add(comment);
        }

        /// <summary>
        /// Removes a comment from the collection and from its paragraph.
        /// </summary>
        public void Remove(Comment comment)
        {
            InnerList.Remove(comment);
            if (comment.OwnerParagraph != null)
            {
                comment.OwnerParagraph.Items.Remove(comment);
            }
        }

        /// <summary>
        /// Removes the comment at the index.
        /// </summary>
        public void RemoveAt(int index)
        {
            Remove(this[index]);
        }

        /// <summary>
        /// Removes every comment.
        /// </summary>
        public void Clear()
        {
            while (Count > 0)
            {
                RemoveAt(Count - 1);
            }
        }
    }
}
