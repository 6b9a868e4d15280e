using ComponentPro.IO.CompoundFile;

/// <summary>
/// The node of <see cref="RedBlackTree"/>: TreeNode under the names the tree uses (c_YBG left, c_ZBG right,
/// c_B0D parent, c_ABW the sentinel mark, c_AXU the colour, c_TZB the key, c_GBC the value).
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

    public RedBlackTreeNode c_YBG { get { return (RedBlackTreeNode)Left; } set { Left = value; } }

    public RedBlackTreeNode c_ZBG { get { return (RedBlackTreeNode)Right; } set { Right = value; } }

    public RedBlackTreeNode c_B0D { get { return (RedBlackTreeNode)Parent; } set { Parent = value; } }

    public bool c_ABW { get { return Marked; } set { Marked = value; } }

    public RedBlackNodeColor c_AXU { get { return Color; } set { Color = value; } }

    public object c_TZB { get { return Key; } set { Key = value; } }

    public object c_GBC { get { return Value; } set { Value = value; } }
}
