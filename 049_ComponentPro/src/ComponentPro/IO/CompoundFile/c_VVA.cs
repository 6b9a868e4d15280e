using ComponentPro.IO.CompoundFile;

/// <summary>
/// The node of <see cref="RedBlackTree"/>: TreeNode under the names the tree uses (c_YBG left, c_ZBG right,
/// c_B0D parent, c_ABW the sentinel mark, c_AXU the colour, c_TZB the key, c_GBC the value).
/// </summary>
internal class c_VVA : TreeNode
{
    public c_VVA(c_VVA left, c_VVA parent, c_VVA right, object key, object value)
        : base(left, right, parent, key, value)
    {
    }

    public c_VVA(c_VVA left, c_VVA parent, c_VVA right, object key, object value, c_ZVA color)
        : base(left, right, parent, key, value, color)
    {
    }

    public c_VVA c_YBG { get { return (c_VVA)Left; } set { Left = value; } }

    public c_VVA c_ZBG { get { return (c_VVA)Right; } set { Right = value; } }

    public c_VVA c_B0D { get { return (c_VVA)Parent; } set { Parent = value; } }

    public bool c_ABW { get { return Marked; } set { Marked = value; } }

    public c_ZVA c_AXU { get { return Color; } set { Color = value; } }

    public object c_TZB { get { return Key; } set { Key = value; } }

    public object c_GBC { get { return Value; } set { Value = value; } }
}
