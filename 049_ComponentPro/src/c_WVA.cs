using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sorted map kept as a red-black tree with one sentinel header node. The header is marked by
/// c_ABW, stands in for every empty child and for "past the end", and holds the root in c_B0D, the
/// leftmost node in c_YBG and the rightmost in c_ZBG. Equal keys are allowed side by side, since
/// Add never checks for a match.
/// </summary>
internal class RedBlackTree : IEnumerable
{
    IComparer comparer = Comparer<object>.Default;
    public RedBlackTree()
    {
        Initialize();
    }

    public RedBlackTree(IComparer comparer)
    {
        if (comparer == null)
        {
            throw new ArgumentNullException("comparer");
        }

        Initialize();
        this.comparer = comparer;
    }

    protected void Initialize()
    {
        // The header is a black sentinel whose links all point at itself, so the empty tree needs
        // no null checks: every loop stops on c_ABW.
        header = new RedBlackTreeNode(null, null, null, null, null, RedBlackNodeColor.B);
        header.c_ABW = true;
        header.c_B0D = header.c_YBG = header.c_ZBG = header;
        count = 0;
        return;
    }

    public void Clear()
    {
        // Detaches all nodes in one step by resetting the header links; EraseSubtree changes
        // nothing.
        EraseSubtree(header.c_B0D);
        header.c_B0D = header.c_YBG = header.c_ZBG = header;
        count = 0;
        return;
    }

    /// <summary>
    /// Walks down to a leaf, going left when key is less than a node's key, so an equal key goes to
    /// the right of existing matches and lands after them in order.
    /// </summary>
    public void Add(object key, object value)
    {
        RedBlackTreeNode current = header.c_B0D;
        RedBlackTreeNode parent = header;
        bool goLeft = true;
        while (!current.c_ABW)
        {
            parent = current;
            goLeft = comparer.Compare(key, current.c_TZB) < 0;
            current = goLeft ? current.c_YBG : current.c_ZBG;
        }

        // previous is worked out but never passed on; InsertNode receives only parent and the
        // direction.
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

    public bool ContainsKey(object key)
    {
        // LowerBound returns the first node whose key is not less than key, or the header when
        // there is none, so one comparison then settles whether key is present.
        RedBlackTreeNode node = LowerBound(key);
        return (object)node != (object)header && comparer.Compare(node.c_TZB, key) == 0;
    }

    public void Remove(object key)
    {
        // The first node with a matching key is removed; if key is missing nothing is removed.
        RedBlackTreeNode node = LowerBound(key);
        if (node.c_ABW || comparer.Compare(node.c_TZB, key) != 0)
        {
            return;
        }

        RedBlackTreeNode child;
        RedBlackTreeNode parent;
        RedBlackTreeNode other = node;
        if (other.c_YBG.c_ABW)
        {
            child = other.c_ZBG;
        }
        else if (other.c_ZBG.c_ABW)
        {
            child = other.c_YBG;
        }
        else
        {
            other = Successor(node);
            child = other.c_ZBG;
        }

        // Simple case: the removed node has at most one real child, which takes its place; the
        // leftmost and rightmost links on the header are moved to the nearest surviving node.
        if ((object)other == (object)node)
        {
            parent = node.c_B0D;
            if (!child.c_ABW)
            {
                child.c_B0D = parent;
            }

            if ((object)header.c_B0D == (object)node)
            {
                header.c_B0D = child;
            }
            else if ((object)parent.c_YBG == (object)node)
            {
                parent.c_YBG = child;
            }
            else
            {
                parent.c_ZBG = child;
            }

            if ((object)header.c_YBG == (object)node)
            {
                header.c_YBG = child.c_ABW ? parent : Minimum(child);
            }

            if ((object)header.c_ZBG == (object)node)
            {
                header.c_ZBG = child.c_ABW ? parent : Maximum(child);
            }
        }
        else
        {
            // Two-child case: the in-order successor (which has no left child) is moved into
            // node's position and their colours are swapped, so the fix-up below still checks the
            // colour that actually left the tree.
            node.c_YBG.c_B0D = other;
            other.c_YBG = node.c_YBG;
            if ((object)other == (object)node.c_ZBG)
            {
                parent = other;
            }
            else
            {
                parent = other.c_B0D;
                if (!child.c_ABW)
                {
                    child.c_B0D = parent;
                }

                parent.c_YBG = child;
                other.c_ZBG = node.c_ZBG;
                node.c_ZBG.c_B0D = other;
            }

            if ((object)header.c_B0D == (object)node)
            {
                header.c_B0D = other;
            }
            else if ((object)node.c_B0D.c_YBG == (object)node)
            {
                node.c_B0D.c_YBG = other;
            }
            else
            {
                node.c_B0D.c_ZBG = other;
            }

            other.c_B0D = node.c_B0D;
            RedBlackNodeColor color = node.c_AXU;
            node.c_AXU = other.c_AXU;
            other.c_AXU = color;
        }

        // Only removing a black node breaks the equal-black-height rule; removing a red node needs
        // no rebalancing.
        if (node.c_AXU == RedBlackNodeColor.B)
        {
            // Deletion fix-up: child carries an extra black; the loop pushes it upward or ends it
            // by recolouring and rotating around the sibling, stopping at the root or at a red
            // node.
            while ((object)child != (object)header.c_B0D && child.c_AXU == RedBlackNodeColor.B)
            {
                if ((object)child == (object)parent.c_YBG)
                {
                    other = parent.c_ZBG;
                    if (other.c_AXU == RedBlackNodeColor.A)
                    {
                        other.c_AXU = RedBlackNodeColor.B;
                        parent.c_AXU = RedBlackNodeColor.A;
                        RotateLeft(parent);
                        other = parent.c_ZBG;
                    }

                    // A sibling that is the header means there is nothing to recolour on this
                    // side, so the extra black moves up to the parent.
                    if (other.c_ABW)
                    {
                        child = parent;
                    }
                    else if (other.c_YBG.c_AXU == RedBlackNodeColor.B && other.c_ZBG.c_AXU == RedBlackNodeColor.B)
                    {
                        other.c_AXU = RedBlackNodeColor.A;
                        child = parent;
                    }
                    else
                    {
                        if (other.c_ZBG.c_AXU == RedBlackNodeColor.B)
                        {
                            other.c_YBG.c_AXU = RedBlackNodeColor.B;
                            other.c_AXU = RedBlackNodeColor.A;
                            RotateRight(other);
                            other = parent.c_ZBG;
                        }

                        other.c_AXU = parent.c_AXU;
                        parent.c_AXU = RedBlackNodeColor.B;
                        other.c_ZBG.c_AXU = RedBlackNodeColor.B;
                        RotateLeft(parent);
                        break;
                    }
                }
                else
                {
                    other = parent.c_YBG;
                    if (other.c_AXU == RedBlackNodeColor.A)
                    {
                        other.c_AXU = RedBlackNodeColor.B;
                        parent.c_AXU = RedBlackNodeColor.A;
                        RotateRight(parent);
                        other = parent.c_YBG;
                    }

                    if (other.c_ABW)
                    {
                        child = parent;
                    }
                    else if (other.c_ZBG.c_AXU == RedBlackNodeColor.B && other.c_YBG.c_AXU == RedBlackNodeColor.B)
                    {
                        other.c_AXU = RedBlackNodeColor.A;
                        child = parent;
                    }
                    else
                    {
                        if (other.c_YBG.c_AXU == RedBlackNodeColor.B)
                        {
                            other.c_ZBG.c_AXU = RedBlackNodeColor.B;
                            other.c_AXU = RedBlackNodeColor.A;
                            RotateLeft(other);
                            other = parent.c_YBG;
                        }

                        other.c_AXU = parent.c_AXU;
                        parent.c_AXU = RedBlackNodeColor.B;
                        other.c_YBG.c_AXU = RedBlackNodeColor.B;
                        RotateRight(parent);
                        break;
                    }
                }

                parent = child.c_B0D;
            }

            child.c_AXU = RedBlackNodeColor.B;
        }

        // Guard keeps count from going below zero.
        if (0 < count)
        {
            count--;
        }

        return;
    }

    private RedBlackTreeNode GetLeftmost()
    {
        return header.c_YBG;
    }

    public static RedBlackTreeNode Minimum(RedBlackTreeNode node)
    {
        while (!node.c_YBG.c_ABW)
        {
            node = node.c_YBG;
        }

        return node;
    }

    public static RedBlackTreeNode Maximum(RedBlackTreeNode node)
    {
        while (!node.c_ZBG.c_ABW)
        {
            node = node.c_ZBG;
        }

        return node;
    }

    public static RedBlackTreeNode Successor(RedBlackTreeNode node)
    {
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }

        // Past the end stays past the end: the successor of the header is the header, which is how
        // enumeration stops.
        if (node.c_ABW)
        {
            return node;
        }

        if (!node.c_ZBG.c_ABW)
        {
            node = Minimum(node.c_ZBG);
        }
        else
        {
            RedBlackTreeNode parent = node.c_B0D;
            while (!parent.c_ABW && (object)node == (object)parent.c_ZBG)
            {
                node = parent;
                parent = node.c_B0D;
            }

            node = parent;
        }

        return node;
    }

    public static RedBlackTreeNode Predecessor(RedBlackTreeNode node)
    {
        if (node == null)
        {
            throw new ArgumentNullException("node");
        }

        if (!node.c_ABW)
        {
            if (!node.c_YBG.c_ABW)
            {
                node = Maximum(node.c_YBG);
            }
            else
            {
                RedBlackTreeNode parent = node.c_B0D;
                while (!parent.c_ABW && (object)node == (object)parent.c_YBG)
                {
                    node = parent;
                    parent = node.c_B0D;
                }

                // From the leftmost node there is no predecessor, so the node itself is returned
                // instead of the header.
                if (!parent.c_ABW)
                {
                    node = parent;
                }
            }
        }
        else
        {
            // Stepping back from the header gives the rightmost node, so a reverse walk can start
            // from the end.
            node = node.c_ZBG;
        }

        return node;
    }

    protected RedBlackTreeNode LowerBound(object key)
    {
        RedBlackTreeNode current = header.c_B0D;
        RedBlackTreeNode result = header;
        while (!current.c_ABW)
        {
            if (comparer.Compare(current.c_TZB, key) < 0)
            {
                current = current.c_ZBG;
            }
            else
            {
                result = current;
                current = current.c_YBG;
            }
        }

        return result;
    }

    protected RedBlackTreeNode UpperBound(object key)
    {
        RedBlackTreeNode current = header.c_B0D;
        RedBlackTreeNode result = header;
        while (!current.c_ABW)
        {
            if (comparer.Compare(key, current.c_TZB) < 0)
            {
                result = current;
                current = current.c_YBG;
            }
            else
            {
                current = current.c_ZBG;
            }
        }

        return result;
    }

    public object this[object key]
    {
        get
        {
            RedBlackTreeNode node = LowerBound(key);
            // A miss compares the header's key against key; the getter returns null both for a
            // missing key and for a stored null value.
            if (comparer.Compare(node.c_TZB, key) == 0)
            {
                return node.c_GBC;
            }

            return null;
        }

        set
        {
            RedBlackTreeNode node = LowerBound(key);
            // Replaces the value of the first matching entry in place; otherwise inserts a new
            // entry.
            if (node.c_ABW || comparer.Compare(node.c_TZB, key) != 0)
            {
                Add(key, value);
            }
            else
            {
                node.c_GBC = value;
            }

            return;
        }
    }

    protected void RotateLeft(RedBlackTreeNode node)
    {
        RedBlackTreeNode pivot = node.c_ZBG;
        node.c_ZBG = pivot.c_YBG;
        if (!pivot.c_YBG.c_ABW)
        {
            pivot.c_YBG.c_B0D = node;
        }

        pivot.c_B0D = node.c_B0D;
        // The header's c_B0D is the root link, so a rotation at the root has to update the header
        // and not the parent's child pointers.
        if ((object)node == (object)(header.c_B0D))
        {
            header.c_B0D = pivot;
        }
        else if ((object)node == (object)(node.c_B0D.c_YBG))
        {
            node.c_B0D.c_YBG = pivot;
        }
        else
        {
            node.c_B0D.c_ZBG = pivot;
        }

        pivot.c_YBG = node;
        node.c_B0D = pivot;
        return;
    }

    protected void RotateRight(RedBlackTreeNode node)
    {
        RedBlackTreeNode pivot = node.c_YBG;
        node.c_YBG = pivot.c_ZBG;
        if (!pivot.c_ZBG.c_ABW)
        {
            pivot.c_ZBG.c_B0D = node;
        }

        pivot.c_B0D = node.c_B0D;
        if ((object)node == (object)(header.c_B0D))
        {
            header.c_B0D = pivot;
        }
        else if ((object)node == (object)(node.c_B0D.c_ZBG))
        {
            node.c_B0D.c_ZBG = pivot;
        }
        else
        {
            node.c_B0D.c_YBG = pivot;
        }

        pivot.c_ZBG = node;
        node.c_B0D = pivot;
        return;
    }

    protected void EraseSubtree(RedBlackTreeNode node)
    {
        RedBlackTreeNode current = node;
        while (!current.c_ABW)
        {
            EraseSubtree(current.c_ZBG);
            current = current.c_YBG;
            node = current;
        }

        return;
    }

    protected void InsertNode(bool insertLeft, RedBlackTreeNode parent, object key, object value)
    {
        // A new node starts with both children set to the header, so it is a leaf; it is assumed
        // to start red (RedBlackNodeColor.A) for the fix-up below to hold.
        RedBlackTreeNode newNode = new RedBlackTreeNode(header, parent, header, key, value);
        count++;
        if ((object)parent == (object)header)
        {
            header.c_B0D = header.c_YBG = header.c_ZBG = newNode;
        }
        else if (insertLeft)
        {
            parent.c_YBG = newNode;
            if ((object)parent == (object)header.c_YBG)
            {
                header.c_YBG = newNode;
            }
        }
        else
        {
            parent.c_ZBG = newNode;
            if ((object)parent == (object)header.c_ZBG)
            {
                header.c_ZBG = newNode;
            }
        }

        RedBlackTreeNode current = newNode;
        // Insertion fix-up: repeats while a red node has a red parent. A red uncle is recoloured
        // and the check moves up two levels; a black uncle ends it with one or two rotations.
        while (current.c_B0D.c_AXU == RedBlackNodeColor.A)
        {
            if ((object)current.c_B0D == (object)(current.c_B0D.c_B0D.c_YBG))
            {
                parent = current.c_B0D.c_B0D.c_ZBG;
                if (parent.c_AXU == RedBlackNodeColor.A)
                {
                    current.c_B0D.c_AXU = RedBlackNodeColor.B;
                    parent.c_AXU = RedBlackNodeColor.B;
                    current.c_B0D.c_B0D.c_AXU = RedBlackNodeColor.A;
                    current = current.c_B0D.c_B0D;
                }
                else
                {
                    if ((object)current == (object)(current.c_B0D.c_ZBG))
                    {
                        current = current.c_B0D;
                        RotateLeft(current);
                    }

                    current.c_B0D.c_AXU = RedBlackNodeColor.B;
                    current.c_B0D.c_B0D.c_AXU = RedBlackNodeColor.A;
                    RotateRight(current.c_B0D.c_B0D);
                }
            }
            else
            {
                parent = current.c_B0D.c_B0D.c_YBG;
                if (parent.c_AXU == RedBlackNodeColor.A)
                {
                    current.c_B0D.c_AXU = RedBlackNodeColor.B;
                    parent.c_AXU = RedBlackNodeColor.B;
                    current.c_B0D.c_B0D.c_AXU = RedBlackNodeColor.A;
                    current = current.c_B0D.c_B0D;
                }
                else
                {
                    if ((object)current == (object)(current.c_B0D.c_YBG))
                    {
                        current = current.c_B0D;
                        RotateRight(current);
                    }

                    current.c_B0D.c_AXU = RedBlackNodeColor.B;
                    current.c_B0D.c_B0D.c_AXU = RedBlackNodeColor.A;
                    RotateLeft(current.c_B0D.c_B0D);
                }
            }
        }

        // The root is always made black, which also covers recolouring that reached the top.
        header.c_B0D.c_AXU = RedBlackNodeColor.B;
        return;
    }

    public IEnumerator GetEnumerator()
    {
        // Enumeration runs in key order, starting at the leftmost node and moving by Successor
        // until it reaches the header.
        return new RedBlackTreeEnumerator(header.c_YBG);
    }

    RedBlackTreeNode header;
    int count;
    public RedBlackTreeNode Header
    {
        get
        {
            return header;
        }
    }

    public int Count
    {
        get
        {
            return count;
        }
    }

    internal delegate void NodeVisitor(RedBlackTreeNode node);
    internal void Traverse(NodeVisitor visitor)
    {
        Traverse(header.c_B0D, visitor);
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

        if (node.c_ABW)
        {
            return;
        }

        if (!node.c_ABW)
        {
            visitor(node);
        }

        // The walk starts from the root and follows real children only.
        Traverse(node.c_YBG, visitor);
        Traverse(node.c_ZBG, visitor);
        return;
    }
}

internal class RedBlackTreeEnumerator : IEnumerator
{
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
        current = null;
        return;
    }

    /// <summary>
    /// The first call yields first; each later call steps to the successor. false is returned once
    /// the header is reached.
    /// </summary>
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

        return current != null && !current.c_ABW;
    }
}
