// Written from its callers (048/049's collections and composite nodes): no part holds it.
using System;
using System.Collections.Generic;

namespace ComponentPro.Word
{
    /// <summary>
    /// The child nodes of a composite node: adding a node makes the collection's owner its owner, and the
    /// handlers registered (the typed subsets, EntitySubsetCollection) hear of each change.
    /// </summary>
    public class NodeCollection : ComponentPro.Word.XML.SerializableNodeCollection, INodeCollection
    {
        /// <summary>What changed in a collection.</summary>
        public enum ChangeItemsType
        {
            Add,
            Remove,
            Clear
        }

        /// <summary>A handler of a change.</summary>
        public delegate void ChangeItems(ChangeItemsType type, Node item);

        private readonly List<ChangeItems> changeItemsHandlers = new List<ChangeItems>();

        internal NodeCollection(WordDocument doc, OwnerHolder owner) : base(doc, owner)
        {
        }

        /// <summary>
        /// The element of an item in the XML format, and the item a reader creates for it: a plain node collection
        /// (a section's child nodes) is not stored, the typed ones name and create their items.
        /// </summary>
        internal override string GetElementName()
        {
            return null;
        }

        internal override OwnerHolder CreateSerializingElement(ReadingContext context)
        {
            return null;
        }

        /// <summary>
        /// The node types the collection takes; null takes any node.
        /// </summary>
        protected virtual Type[] TypesOfElement
        {
            get { return null; }
        }

        internal List<ChangeItems> ChangeItemsHandlers
        {
            get { return changeItemsHandlers; }
        }

        internal new Node OwnerNode
        {
            get { return c_NLW as Node; }
        }

        /// <summary>
        /// Gets the node at the index.
        /// </summary>
        public Node this[int index]
        {
            get { return (Node)InnerList[index]; }
        }

        /// <summary>
        /// Gets the first node, or null.
        /// </summary>
        public Node FirstItem
        {
            get { return Count > 0 ? this[0] : null; }
        }

        /// <summary>
        /// Gets the last node, or null.
        /// </summary>
        public Node LastItem
        {
            get { return Count > 0 ? this[Count - 1] : null; }
        }

        /// <summary>
        /// Appends a node, and returns its index.
        /// </summary>
        public int Add(Node node)
        {
            Insert(Count, node);
            return Count - 1;
        }

        /// <summary>
        /// Appends a node the caller holds as an INode.
        /// </summary>
        public int Add(INode node)
        {
            return Add((Node)node);
        }

        /// <summary>
        /// Inserts a node at the index; a node held by another composite is taken from it first.
        /// </summary>
        public void Insert(int index, Node node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            CheckType(node);
            int oldIndex = InnerList.IndexOf(node);
            if (oldIndex >= 0)
            {
                // Moved within this collection: it leaves its old place first.
                RemoveAt(oldIndex);
                if (oldIndex < index)
                {
                    index--;
                }
            }
            else if (node.Owner is ICompositeNode)
            {
                node.c_BLW();
            }
            InnerList.Insert(index, node);
            node.c_DNW(c_NLW);
            if (Document != null && node.Document != Document)
            {
                // The node comes from another document (or none): it takes what it needs from its
                // source (c_WNW reads the source through its Document), then belongs to this one.
                node.c_WNW(Document, c_NLW);
                SetDocument(node, Document);
            }
            OnInserted(index, node);
            OnChange(ChangeItemsType.Add, node);
        }

        /// <summary>
        /// A node joined the collection at the index.
        /// </summary>
        internal virtual void OnInserted(int index, Node node)
        {
        }

        /// <summary>
        /// A node is about to leave the collection.
        /// </summary>
        internal virtual void OnRemoving(int index, Node node)
        {
        }

        /// <summary>
        /// Gets the index of a node, or -1.
        /// </summary>
        public int IndexOf(Node node)
        {
            return InnerList.IndexOf(node);
        }

        /// <summary>
        /// Tells whether the collection holds the node.
        /// </summary>
        public bool Contains(Node node)
        {
            return InnerList.Contains(node);
        }

        /// <summary>
        /// Removes a node.
        /// </summary>
        public void Remove(Node node)
        {
            int index = IndexOf(node);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes the node at the index.
        /// </summary>
        public void RemoveAt(int index)
        {
            Node node = this[index];
            OnRemoving(index, node);
            InnerList.RemoveAt(index);
            node.c_DNW(null);
            OnChange(ChangeItemsType.Remove, node);
        }

        /// <summary>
        /// Removes every node.
        /// </summary>
        public void Clear()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                OnRemoving(i, this[i]);
                this[i].c_DNW(null);
            }
            InnerList.Clear();
            OnChange(ChangeItemsType.Clear, null);
        }

        internal void RemoveAllOfType(NodeType type)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (this[i].NodeType == type)
                {
                    RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The node after the given one, or null.
        /// </summary>
        internal Node GetNextNode(Node node)
        {
            int index = IndexOf(node);
            return index >= 0 && index < Count - 1 ? this[index + 1] : null;
        }

        /// <summary>
        /// The node before the given one, or null.
        /// </summary>
        internal Node GetPreviousNode(Node node)
        {
            int index = IndexOf(node);
            return index > 0 ? this[index - 1] : null;
        }

        /// <summary>
        /// The index of the next (or previous) node of the type after the index, or -1.
        /// </summary>
        internal int FindNextIndex(int index, NodeType type, bool forward)
        {
            int step = forward ? 1 : -1;
            for (int i = index + step; i >= 0 && i < Count; i += step)
            {
                if (this[i].NodeType == type)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Adds copies of the nodes to another collection.
        /// </summary>
        internal void AddToCollection(NodeCollection target)
        {
            foreach (Node node in InnerList)
            {
                target.Add(node.Clone());
            }
        }

        /// <summary>
        /// Adds copies of the nodes to another collection (of this document or another one).
        /// </summary>
        internal void CopyNodesTo(NodeCollection target)
        {
            AddToCollection(target);
        }

        internal void CloneTo(NodeCollection target)
        {
            AddToCollection(target);
        }

        internal static void SetDocument(Node node, WordDocument document)
        {
            node.c_U7Q = document;
            ICompositeNode composite = node as ICompositeNode;
            if (composite != null)
            {
                foreach (Node child in composite.ChildNodes)
                {
                    SetDocument(child, document);
                }
            }
        }

        private void CheckType(Node node)
        {
            Type[] types = TypesOfElement;
            if (types == null)
            {
                return;
            }
            foreach (Type type in types)
            {
                if (type.IsInstanceOfType(node))
                {
                    return;
                }
            }
            throw new ArgumentException("The collection cannot hold a " + node.GetType().Name);
        }

        private void OnChange(ChangeItemsType type, Node node)
        {
            foreach (ChangeItems handler in changeItemsHandlers)
            {
                handler(type, node);
            }
        }
    }

    /// <summary>
    /// A collection of nodes as the layout and the subsets read it.
    /// </summary>
    public interface INodeCollection
    {
        int Count { get; }

        Node this[int index] { get; }
    }
}
