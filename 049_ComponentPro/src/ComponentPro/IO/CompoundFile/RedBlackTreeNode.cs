using ComponentPro.IO.CompoundFile;

/// <summary>
/// The node of <see cref="RedBlackTree"/>: TreeNode with its links typed for the tree (LeftNode, RightNode,
/// ParentNode), IsHeader marking the tree's sentinel header, and its NodeColor, NodeKey and NodeValue.
/// </summary>
internal class RedBlackTreeNode : TreeNode
{
    public RedBlackTreeNode(RedBlackTreeNode left, RedBlackTreeNode parent, RedBlackTreeNode right, object key, object value)
        : base(left, right, parent, key, value)
    {
    }

    public RedBlackTreeNode(RedBlackTreeNode left, RedBlackTreeNode parent, RedBlackTreeNode right, object key, object value, RedBlackNodeColor color)
        : base(left, right, parent, key, value, color)
    {
    }

    public RedBlackTreeNode LeftNode { get { return (RedBlackTreeNode)Left; } set { Left = value; } }

    public RedBlackTreeNode RightNode { get { return (RedBlackTreeNode)Right; } set { Right = value; } }

    public RedBlackTreeNode ParentNode { get { return (RedBlackTreeNode)Parent; } set { Parent = value; } }

    public bool IsHeader { get { return Marked; } set { Marked = value; } }

    public RedBlackNodeColor NodeColor { get { return Color; } set { Color = value; } }

    public object NodeKey { get { return Key; } set { Key = value; } }

    public object NodeValue { get { return Value; } set { Value = value; } }
}
