/*
 * Keeps key/value pairs ordered by an IComparer in a red-black tree and lets callers walk them in
 * key order. Add descends to a leaf position and hands off to InsertNode, which links a red leaf
 * and restores the colour rules with recolouring and rotations. Remove finds the first equal key
 * through LowerBound, splices out that node or its successor, and rebalances. Every empty link and
 * the root's parent point at the shared header, and each structural change has to keep the
 * header's cached links current. RedBlackTreeEnumerator starts at the cached leftmost node and
 * steps with Successor until it reaches the header.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sorted map kept as a red-black tree with one sentinel header node. The header is marked by
/// IsHeader, stands in for every empty child and for "past the end", and holds the root in ParentNode, the
/// leftmost node in LeftNode and the rightmost in RightNode. Equal keys are allowed side by side, since
/// Add never checks for a match.
/// </summary>
internal class RedBlackTree : IEnumerable
{
    /// <summary>
    /// Keys are ordered by Comparer&lt;object&gt;.Default, so they need to be comparable to one
    /// another unless a comparer is passed to the second constructor.
    /// </summary>
    IComparer comparer = Comparer<object>.Default;
    public RedBlackTree()
    {
        Initialize();
    }

    /// <summary>
    /// A null comparer is rejected at once. Otherwise the tree is built empty and uses the given
    /// comparer for every key comparison.
    /// </summary>
    public RedBlackTree(IComparer comparer)
    {
        if (comparer == null)
        {
            throw new ArgumentNullException("comparer");
        }

        Initialize();
        this.comparer = comparer;
    }

    /// <summary>
    /// Replaces the header with a new one, so no node reachable from the old header is part of the
    /// tree afterwards.
    /// </summary>
    protected void Initialize()
    {
        // The header is a black sentinel whose links all point at itself, so the empty tree needs
        // no null checks: every loop stops on IsHeader.
        header = new RedBlackTreeNode(null, null, null, null, null, RedBlackNodeColor.B);
        header.IsHeader = true;
        header.ParentNode = header.LeftNode = header.RightNode = header;
        count = 0;
        return;
    }

    /// <summary>
    /// Empties the tree. Only the header's three links and count need resetting, because every real
    /// node is reached only through header.ParentNode.
    /// </summary>
    public void Clear()
    {
        EraseSubtree(header.ParentNode);
        header.ParentNode = header.LeftNode = header.RightNode = header;
        count = 0;
        return;
    }

    /// <summary>
    /// Descends from the root, going left when key compares less and right otherwise, so an equal
    /// key lands after the existing ones. For example, with 10 at the root and 20 as its right
    /// child, adding 20 goes right twice and becomes the right child of the old 20. On an empty
    /// tree the loop never runs, parent stays the header, and InsertNode makes the node the root.
    /// </summary>
    public void Add(object key, object value)
    {
        RedBlackTreeNode current = header.ParentNode;
        RedBlackTreeNode parent = header;
        bool goLeft = true;
        while (!current.IsHeader)
        {
            parent = current;
            goLeft = comparer.Compare(key, current.NodeKey) < 0;
            current = goLeft ? current.LeftNode : current.RightNode;
        }

        RedBlackTreeNode previous = parent;
        if (goLeft)
        {
            if ((object)parent == (object)GetLeftmost())
            {
                InsertNode(true, parent, key, value);
                return;
            }
            previous = Predecessor(previous);
        }

        InsertNode(goLeft, parent, key, value);
        return;
    }

    /// <summary>
    /// Checking for the header first means the sentinel's key is never passed to the comparer.
    /// </summary>
    public bool ContainsKey(object key)
    {
        RedBlackTreeNode node = LowerBound(key);
        return (object)node != (object)header && comparer.Compare(node.NodeKey, key) == 0;
    }

    public void Remove(object key)
    {
        // The first node with a matching key is removed; if key is missing nothing is removed.
        RedBlackTreeNode node = LowerBound(key);
        if (node.IsHeader || comparer.Compare(node.NodeKey, key) != 0)
        {
            return;
        }

        RedBlackTreeNode child;
        RedBlackTreeNode parent;
        // other becomes the node actually unlinked and child the link that fills its slot. other
        // is node itself when node has at most one real child, and otherwise node's in-order
        // successor.
        RedBlackTreeNode other = node;
        if (other.LeftNode.IsHeader)
        {
            child = other.RightNode;
        }
        else if (other.RightNode.IsHeader)
        {
            child = other.LeftNode;
        }
        else
        {
            // With two children, the successor is the leftmost node of the right subtree, so it
            // has no left child and child is its right link. For example, removing 20 whose right
            // subtree holds 25 and 30 moves 25 into 20's place.
            other = Successor(node);
            child = other.RightNode;
        }

        if ((object)other == (object)node)
        {
            parent = node.ParentNode;
            // A header child's links are left alone, because writing the header's ParentNode would
            // overwrite the root link. That is why parent is tracked separately for the fix-up.
            if (!child.IsHeader)
            {
                child.ParentNode = parent;
            }

            // Removing the root updates the root link stored in the header, since the header has
            // no child pointer to node.
            if ((object)header.ParentNode == (object)node)
            {
                header.ParentNode = child;
            }
            else if ((object)parent.LeftNode == (object)node)
            {
                parent.LeftNode = child;
            }
            else
            {
                parent.RightNode = child;
            }

            // A leftmost node has no left child, so the new leftmost is either parent or the
            // minimum of child. When the last node is removed, parent is the header, which empties
            // the cache.
            if ((object)header.LeftNode == (object)node)
            {
                header.LeftNode = child.IsHeader ? parent : Minimum(child);
            }

            if ((object)header.RightNode == (object)node)
            {
                header.RightNode = child.IsHeader ? parent : Maximum(child);
            }
        }
        else
        {
            // The successor takes over node's left subtree, which is a real node because node had
            // two children.
            node.LeftNode.ParentNode = other;
            other.LeftNode = node.LeftNode;
            // When the successor is node's direct right child, it keeps its own right subtree and
            // the fix-up starts from the successor itself.
            if ((object)other == (object)node.RightNode)
            {
                parent = other;
            }
            else
            {
                // Otherwise the successor is a left child deeper in the right subtree. Its right
                // child takes its old slot, and it adopts node's right subtree.
                parent = other.ParentNode;
                if (!child.IsHeader)
                {
                    child.ParentNode = parent;
                }

                parent.LeftNode = child;
                other.RightNode = node.RightNode;
                node.RightNode.ParentNode = other;
            }

            if ((object)header.ParentNode == (object)node)
            {
                header.ParentNode = other;
            }
            else if ((object)node.ParentNode.LeftNode == (object)node)
            {
                node.ParentNode.LeftNode = other;
            }
            else
            {
                node.ParentNode.RightNode = other;
            }

            other.ParentNode = node.ParentNode;
            // Swapping colours gives the successor node's old colour, so the tree above looks
            // unchanged. It also leaves in node the colour of the position actually vacated, which
            // the test below reads.
            RedBlackNodeColor color = node.NodeColor;
            node.NodeColor = other.NodeColor;
            other.NodeColor = color;
        }

        // Removing a red position leaves every black-height as it was. Only a removed black needs
        // the fix-up, in which child carries one extra black.
        if (node.NodeColor == RedBlackNodeColor.B)
        {
            // The header is black, so an empty child counts as black here. The loop ends at the
            // root or at a red node, and the recolour after the loop turns that node black.
            while ((object)child != (object)header.ParentNode && child.NodeColor == RedBlackNodeColor.B)
            {
                if ((object)child == (object)parent.LeftNode)
                {
                    other = parent.RightNode;
                    // Red sibling: recolour and rotate so the new sibling is black, then fall
                    // through to the black-sibling cases.
                    if (other.NodeColor == RedBlackNodeColor.A)
                    {
                        other.NodeColor = RedBlackNodeColor.B;
                        parent.NodeColor = RedBlackNodeColor.A;
                        RotateLeft(parent);
                        other = parent.RightNode;
                    }

                    // An empty sibling gives nothing to recolour, so the extra black moves up to
                    // parent.
                    if (other.IsHeader)
                    {
                        child = parent;
                    }
                    else if (other.LeftNode.NodeColor == RedBlackNodeColor.B && other.RightNode.NodeColor == RedBlackNodeColor.B)
                    {
                        // Both nephews black: the sibling turns red, taking one black off that
                        // side, and the extra black moves up to parent.
                        other.NodeColor = RedBlackNodeColor.A;
                        child = parent;
                    }
                    else
                    {
                        // Far nephew black: rotate at the sibling so the far nephew becomes red,
                        // which the final rotation needs.
                        if (other.RightNode.NodeColor == RedBlackNodeColor.B)
                        {
                            other.LeftNode.NodeColor = RedBlackNodeColor.B;
                            other.NodeColor = RedBlackNodeColor.A;
                            RotateRight(other);
                            other = parent.RightNode;
                        }

                        // The sibling takes parent's colour and the rotation moves one black onto
                        // child's side. That absorbs the extra black, so the loop stops.
                        other.NodeColor = parent.NodeColor;
                        parent.NodeColor = RedBlackNodeColor.B;
                        other.RightNode.NodeColor = RedBlackNodeColor.B;
                        RotateLeft(parent);
                        break;
                    }
                }
                else
                {
                    // Mirror image of the left-child branch, with left and right swapped.
                    other = parent.LeftNode;
                    if (other.NodeColor == RedBlackNodeColor.A)
                    {
                        other.NodeColor = RedBlackNodeColor.B;
                        parent.NodeColor = RedBlackNodeColor.A;
                        RotateRight(parent);
                        other = parent.LeftNode;
                    }

                    if (other.IsHeader)
                    {
                        child = parent;
                    }
                    else if (other.RightNode.NodeColor == RedBlackNodeColor.B && other.LeftNode.NodeColor == RedBlackNodeColor.B)
                    {
                        other.NodeColor = RedBlackNodeColor.A;
                        child = parent;
                    }
                    else
                    {
                        if (other.LeftNode.NodeColor == RedBlackNodeColor.B)
                        {
                            other.RightNode.NodeColor = RedBlackNodeColor.B;
                            other.NodeColor = RedBlackNodeColor.A;
                            RotateLeft(other);
                            other = parent.LeftNode;
                        }

                        other.NodeColor = parent.NodeColor;
                        parent.NodeColor = RedBlackNodeColor.B;
                        other.LeftNode.NodeColor = RedBlackNodeColor.B;
                        RotateRight(parent);
                        break;
                    }
                }

                // child now holds the old parent, a real node, so its ParentNode link is valid to
                // read.
                parent = child.ParentNode;
            }

            child.NodeColor = RedBlackNodeColor.B;
        }

        // The guard keeps count from going below zero.
        if (0 < count)
        {
            count--;
        }

        return;
    }

    private RedBlackTreeNode GetLeftmost()
    {
        return header.LeftNode;
    }

    /// <summary>
    /// Stops at the node whose left link is the header, which is the smallest key in that subtree.
    /// </summary>
    public static RedBlackTreeNode Minimum(RedBlackTreeNode node)
    {
        while (!node.LeftNode.IsHeader)
        {
            node = node.LeftNode;
        }

        return node;
    }

    public static RedBlackTreeNode Maximum(RedBlackTreeNode node)
    {
        while (!node.RightNode.IsHeader)
        {
            node = node.RightNode;
        }

        return node;
    }

    /// <summary>
    /// Gives the in-order next node: the minimum of the right subtree if there is one, else the
    /// first ancestor reached from a left child. From the rightmost node the climb passes the root
    /// and yields the header, and the header maps to itself, which is how enumeration ends.
    /// </summary>
    public static RedBlackTreeNode Successor(RedBlackTreeNode node)
    {
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }

        if (node.IsHeader)
        {
            return node;
        }

        if (!node.RightNode.IsHeader)
        {
            node = Minimum(node.RightNode);
        }
        else
        {
            RedBlackTreeNode parent = node.ParentNode;
            while (!parent.IsHeader && (object)node == (object)parent.RightNode)
            {
                node = parent;
                parent = node.ParentNode;
            }

            node = parent;
        }

        return node;
    }

    /// <summary>
    /// Gives the in-order previous node. From the header it yields the cached rightmost node, so
    /// stepping back from past-the-end reaches the largest key.
    /// </summary>
    public static RedBlackTreeNode Predecessor(RedBlackTreeNode node)
    {
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }

        if (!node.IsHeader)
        {
            if (!node.LeftNode.IsHeader)
            {
                node = Maximum(node.LeftNode);
            }
            else
            {
                RedBlackTreeNode parent = node.ParentNode;
                while (!parent.IsHeader && (object)node == (object)parent.LeftNode)
                {
                    node = parent;
                    parent = node.ParentNode;
                }

                if (!parent.IsHeader)
                {
                    node = parent;
                }
            }
        }
        else
        {
            node = node.RightNode;
        }

        return node;
    }

    /// <summary>
    /// Returns the first node in order whose key is not less than key, or the header when there is
    /// none. With keys 10, 20, 20, 30, LowerBound(20) is the first 20 and LowerBound(35) is the
    /// header.
    /// </summary>
    protected RedBlackTreeNode LowerBound(object key)
    {
        RedBlackTreeNode current = header.ParentNode;
        RedBlackTreeNode result = header;
        while (!current.IsHeader)
        {
            if (comparer.Compare(current.NodeKey, key) < 0)
            {
                current = current.RightNode;
            }
            else
            {
                result = current;
                current = current.LeftNode;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the first node whose key is greater than key. With the same keys, UpperBound(20) is
    /// 30, so LowerBound and UpperBound bracket every equal key.
    /// </summary>
    protected RedBlackTreeNode UpperBound(object key)
    {
        RedBlackTreeNode current = header.ParentNode;
        RedBlackTreeNode result = header;
        while (!current.IsHeader)
        {
            if (comparer.Compare(key, current.NodeKey) < 0)
            {
                result = current;
                current = current.LeftNode;
            }
            else
            {
                current = current.RightNode;
            }
        }

        return result;
    }

    /// <summary>
    /// The getter returns the value of the first node whose key compares equal, and null otherwise.
    /// A stored null value therefore looks the same as a missing key.
    /// </summary>
    public object this[object key]
    {
        get
        {
            RedBlackTreeNode node = LowerBound(key);
            if (comparer.Compare(node.NodeKey, key) == 0)
            {
                return node.NodeValue;
            }

            return null;
        }

        set
        {
            // Overwrites the value of the first equal key, or adds a new node when no key matches.
            RedBlackTreeNode node = LowerBound(key);
            if (node.IsHeader || comparer.Compare(node.NodeKey, key) != 0)
            {
                Add(key, value);
            }
            else
            {
                node.NodeValue = value;
            }

            return;
        }
    }

    /// <summary>
    /// Lifts the right child into node's place, with node becoming its left child. The in-order
    /// sequence is unchanged, and node needs a real right child.
    /// </summary>
    protected void RotateLeft(RedBlackTreeNode node)
    {
        RedBlackTreeNode pivot = node.RightNode;
        node.RightNode = pivot.LeftNode;
        // The moved subtree's parent link is set only when that subtree is real, because the
        // header's ParentNode is the root link.
        if (!pivot.LeftNode.IsHeader)
        {
            pivot.LeftNode.ParentNode = node;
        }

        pivot.ParentNode = node.ParentNode;
        // The header's ParentNode is the root link, so a rotation at the root has to update the header
        // and not the parent's child pointers.
        if ((object)node == (object)(header.ParentNode))
        {
            header.ParentNode = pivot;
        }
        else if ((object)node == (object)(node.ParentNode.LeftNode))
        {
            node.ParentNode.LeftNode = pivot;
        }
        else
        {
            node.ParentNode.RightNode = pivot;
        }

        pivot.LeftNode = node;
        node.ParentNode = pivot;
        return;
    }

    /// <summary>
    /// Mirror of RotateLeft: lifts the left child, which has to be a real node.
    /// </summary>
    protected void RotateRight(RedBlackTreeNode node)
    {
        RedBlackTreeNode pivot = node.LeftNode;
        node.LeftNode = pivot.RightNode;
        if (!pivot.RightNode.IsHeader)
        {
            pivot.RightNode.ParentNode = node;
        }

        pivot.ParentNode = node.ParentNode;
        if ((object)node == (object)(header.ParentNode))
        {
            header.ParentNode = pivot;
        }
        else if ((object)node == (object)(node.ParentNode.RightNode))
        {
            node.ParentNode.RightNode = pivot;
        }
        else
        {
            node.ParentNode.LeftNode = pivot;
        }

        pivot.RightNode = node;
        node.ParentNode = pivot;
        return;
    }

    /// <summary>
    /// Walks every node of the subtree until it meets the header, recursing into right children and
    /// looping down left links.
    /// </summary>
    protected void EraseSubtree(RedBlackTreeNode node)
    {
        RedBlackTreeNode current = node;
        while (!current.IsHeader)
        {
            EraseSubtree(current.RightNode);
            current = current.LeftNode;
            node = current;
        }

        return;
    }

    /// <summary>
    /// Links a new leaf under parent on the given side, keeps the cached leftmost and rightmost
    /// nodes current, and then restores the colour rules.
    /// </summary>
    protected void InsertNode(bool insertLeft, RedBlackTreeNode parent, object key, object value)
    {
        // A new node starts with both children set to the header, so it is a leaf; it is assumed
        // to start red (RedBlackNodeColor.A) for the fix-up below to hold.
        RedBlackTreeNode newNode = new RedBlackTreeNode(header, parent, header, key, value);
        count++;
        // Only an empty tree passes the header as parent, and the new node is then root, leftmost
        // and rightmost at once.
        if ((object)parent == (object)header)
        {
            header.ParentNode = header.LeftNode = header.RightNode = newNode;
        }
        else if (insertLeft)
        {
            parent.LeftNode = newNode;
            // A left child of the leftmost node is the new smallest key. The right branch mirrors
            // this for the largest key.
            if ((object)parent == (object)header.LeftNode)
            {
                header.LeftNode = newNode;
            }
        }
        else
        {
            parent.RightNode = newNode;
            if ((object)parent == (object)header.RightNode)
            {
                header.RightNode = newNode;
            }
        }

        RedBlackTreeNode current = newNode;
        // Loops while the parent is red (A). A red parent is never the root, so the grandparent is
        // a real node, and the loop stops below the root because the root's parent is the black
        // header.
        while (current.ParentNode.NodeColor == RedBlackNodeColor.A)
        {
            if ((object)current.ParentNode == (object)(current.ParentNode.ParentNode.LeftNode))
            {
                // parent is reused here for the uncle. If the uncle is red, parent and uncle turn
                // black, the grandparent turns red, and the check repeats two levels up.
                parent = current.ParentNode.ParentNode.RightNode;
                if (parent.NodeColor == RedBlackNodeColor.A)
                {
                    current.ParentNode.NodeColor = RedBlackNodeColor.B;
                    parent.NodeColor = RedBlackNodeColor.B;
                    current.ParentNode.ParentNode.NodeColor = RedBlackNodeColor.A;
                    current = current.ParentNode.ParentNode;
                }
                else
                {
                    // Black uncle: an inner child is first rotated to the outer position. One
                    // rotation at the grandparent with a recolour then ends the loop, since the
                    // new subtree top is black.
                    if ((object)current == (object)(current.ParentNode.RightNode))
                    {
                        current = current.ParentNode;
                        RotateLeft(current);
                    }

                    current.ParentNode.NodeColor = RedBlackNodeColor.B;
                    current.ParentNode.ParentNode.NodeColor = RedBlackNodeColor.A;
                    RotateRight(current.ParentNode.ParentNode);
                }
            }
            else
            {
                // Mirror of the case above, for a parent that is a right child.
                parent = current.ParentNode.ParentNode.LeftNode;
                if (parent.NodeColor == RedBlackNodeColor.A)
                {
                    current.ParentNode.NodeColor = RedBlackNodeColor.B;
                    parent.NodeColor = RedBlackNodeColor.B;
                    current.ParentNode.ParentNode.NodeColor = RedBlackNodeColor.A;
                    current = current.ParentNode.ParentNode;
                }
                else
                {
                    if ((object)current == (object)(current.ParentNode.LeftNode))
                    {
                        current = current.ParentNode;
                        RotateRight(current);
                    }

                    current.ParentNode.NodeColor = RedBlackNodeColor.B;
                    current.ParentNode.ParentNode.NodeColor = RedBlackNodeColor.A;
                    RotateLeft(current.ParentNode.ParentNode);
                }
            }
        }

        // Forces the root black, since a red-uncle recolour can leave it red.
        header.ParentNode.NodeColor = RedBlackNodeColor.B;
        return;
    }

    /// <summary>
    /// Enumerates from the cached leftmost node. On an empty tree that is the header, so the first
    /// MoveNext returns false.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        return new RedBlackTreeEnumerator(header.LeftNode);
    }

    RedBlackTreeNode header;
    int count;
    /// <summary>
    /// The sentinel that Successor, LowerBound and UpperBound return for past-the-end.
    /// </summary>
    public RedBlackTreeNode Header
    {
        get
        {
            return header;
        }
    }

    /// <summary>
    /// Rises with every InsertNode and falls with each Remove that finds its key.
    /// </summary>
    public int Count
    {
        get
        {
            return count;
        }
    }

    internal delegate void NodeVisitor(RedBlackTreeNode node);
    /// <summary>
    /// Visits every node once, parent before children, starting at the root. An empty tree visits
    /// nothing.
    /// </summary>
    internal void Traverse(NodeVisitor visitor)
    {
        Traverse(header.ParentNode, visitor);
    }

    /// <summary>
    /// Pre-order walk of the real nodes starting at the root; it returns at once on reaching the
    /// header, which stands for every empty child and for the root of an empty tree.
    /// </summary>
    void Traverse(RedBlackTreeNode node, NodeVisitor visitor)
    {
        if (node == null)
        {
            return;
        }

        if (node.IsHeader)
        {
            return;
        }

        if (!node.IsHeader)
        {
            visitor(node);
        }

        // The walk starts from the root and follows real children only.
        Traverse(node.LeftNode, visitor);
        Traverse(node.RightNode, visitor);
        return;
    }
}

/// <summary>
/// Steps through the tree in key order from a start node, using RedBlackTree.Successor, until it
/// reaches the header.
/// </summary>
internal class RedBlackTreeEnumerator : IEnumerator
{
    /// <summary>
    /// The node returned by the first MoveNext: the tree passes its leftmost node, or the header
    /// when the tree is empty.
    /// </summary>
    private RedBlackTreeNode first;
    public RedBlackTreeEnumerator(RedBlackTreeNode parent)
    {
        if (parent == null)
        {
            throw new ArgumentNullException("parent");
        }

        first = parent;
        return;
    }

    /// <summary>
    /// Null before the first MoveNext and after Reset, and the header once enumeration has passed
    /// the end.
    /// </summary>
    public RedBlackTreeNode Current
    {
        get
        {
            return current;
        }
    }

    object IEnumerator.Current
    {
        get
        {
            return current;
        }
    }

    RedBlackTreeNode current;
    public void Reset()
    {
        // A null current makes the next MoveNext start again from first.
        current = null;
        return;
    }

    public bool MoveNext()
    {
        if (current == null)
        {
            current = first;
        }
        else
        {
            current = RedBlackTree.Successor(current);
        }

        // The move fails when it lands on the header, which is where Successor ends after the
        // largest key.
        return current != null && !current.IsHeader;
    }
}
