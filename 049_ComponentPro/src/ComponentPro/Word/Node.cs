/*
 * Gives each node of the Word tree its place in that tree: the owner comes from the base
 * OwnerHolder, and siblings, index and removal are answered by asking the owner's ChildNodes
 * collection when the owner is composite. Ancestor checks walk the owner chain upward, while c_XNW
 * walks the subtree downward and tolerates children that detach themselves while it runs.
 */
namespace ComponentPro.Word
{
    /// <exclude/>
    public abstract partial class Node : SerializableNode, INode
    {
        #region Constructors

        /// <exclude/>
        protected Node(WordDocument doc, Node owner) : base(doc, owner) {}

        #endregion

        #region Properties

        /// <exclude/>
        public abstract NodeType NodeType { get; }

        /// <exclude/>
        public Node Owner
        {
            get { return (Node)c_NLW; }
        }

        /// <exclude/>
        public INode NextSibling
        {
            get
            {
                // A node whose owner is missing or not composite has no siblings, so both sibling
                // getters return null.
                ICompositeNode cpn = Owner as ICompositeNode;
                if (cpn == null)
                {
                    return null;
                }
                return cpn.ChildNodes.GetNextNode(this);
            }
        }

        /// <exclude/>
        public INode PreviousSibling
        {
            get
            {
                ICompositeNode cpn = Owner as ICompositeNode;
                if (cpn == null)
                {
                    return null;
                }
                return cpn.ChildNodes.GetPreviousNode(this);
            }
        }

        /// <exclude/>
        public bool IsComposite
        {
            get { return this is ICompositeNode; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a duplicate of this node.
        /// </summary>
        /// <returns> 
        /// The cloned node.
        /// </returns>
        public Node Clone()
        {
            return (Node)c_NV1();
        }

        /// <summary>
        /// Returns the first ancestor of a node having the specific type. 
        /// </summary>
        /// <param name="type"> The type of ancestor to return. </param>
        /// <returns> 
        /// The ancestor node with the correct type. If no ancestor node with the type specified
        /// was found, the method returns null. 
        /// </returns>
        public Node GetAncestor(NodeType type)
        {
            // The search starts at the owner, so a node never matches on its own type.
            for (Node node = Owner; node != null; node = node.Owner)
            {
                if (node.NodeType == type)
                {
                    return node;
                }
            }
            return null;
        }

        #endregion

        #region Internal Methods

        internal virtual void c_XNW()
        {
            ICompositeNode cpn = this as ICompositeNode;
            if (cpn != null)
            {
                NodeCollection coll = cpn.ChildNodes;
                for (int i = 0, count = coll.Count; i < count; i++)
                {
                    Node node = coll[i];
                    node.c_XNW();
                    // When the child call shrank the collection, index and bound both step back by
                    // one so the node that slid into this slot is not skipped: with count 3, if
                    // the child at i 1 removes itself, Count becomes 2, i goes to 0 and count to
                    // 2, and the next pass handles the former third child at index 1.
                    if (coll.Count < count)
                    {
                        i--;
                        count--;
                    }
                }
            }
        }

        internal virtual void c_BLW()
        {
            ICompositeNode parent = Owner as ICompositeNode;
            if (parent != null)
            {
                parent.ChildNodes.Remove(this);
            }
        }

        internal int c_WMW()
        {
            ICompositeNode parent = Owner as ICompositeNode;

            if (parent != null)
            {
                return parent.ChildNodes.IndexOf(this);
            }
            return -1;
        }

        internal bool IsAncestorOf(Node node)
        {
            bool isold = false;
            OwnerHolder owner;
            // Starts at the other node's owner, so a node is never its own ancestor.
            for (owner = node.c_NLW; owner != null; owner = owner.c_NLW)
            {
                if (owner == this)
                {
                    isold = true;
                    break;
                }
            }
            return isold;
        }

        internal bool IsOutsideDocument
        {
            get
            {
                // Recursive: a node is inside only if its owner chain reaches a Document node; a
                // null owner anywhere along the chain means outside.
                if (NodeType == NodeType.Document)
                    return false;
                return Owner == null || Owner.IsOutsideDocument;
            }
        }
        #endregion
    }
}
