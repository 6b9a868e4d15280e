namespace ComponentPro.Word
{
    /// <summary>
    /// The root of the document model: every node, format and collection belongs to one document (c_U7Q, which
    /// WordDocument sets to itself) and is held by an owner (c_NLW, set again by c_DNW when it moves or is cloned).
    /// </summary>
    public abstract partial class OwnerHolder
    {
        internal WordDocument c_U7Q;
        private OwnerHolder owner;

        internal OwnerHolder(WordDocument document, OwnerHolder owner)
        {
            c_U7Q = document;
            this.owner = owner;
        }

        /// <summary>
        /// The document this object belongs to.
        /// </summary>
        public WordDocument Document
        {
            get { return c_U7Q; }
        }

        internal OwnerHolder c_NLW
        {
            get { return owner; }
        }

        internal void c_DNW(OwnerHolder owner)
        {
            this.owner = owner;
        }
    }

    /// <summary>
    /// A node of the document tree, as the readers, writers and collections walk it.
    /// </summary>
    public interface INode
    {
        NodeType NodeType { get; }

        Node Owner { get; }

        INode NextSibling { get; }

        INode PreviousSibling { get; }

        bool IsComposite { get; }
    }

    /// <summary>
    /// A node that holds child nodes (a document, section body, paragraph, table, row, cell, text box).
    /// </summary>
    public interface ICompositeNode : INode
    {
        NodeCollection ChildNodes { get; }
    }
}
