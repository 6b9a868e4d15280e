/// <summary>
/// The colour of a red-black tree node (<see cref="ComponentPro.IO.CompoundFile.TreeNode"/>): A is red, B is black.
/// </summary>
internal enum RedBlackNodeColor
{
    A = 0,
    B = 1
}
