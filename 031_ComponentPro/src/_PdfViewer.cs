/// <summary>
/// Handle-table entry with a pointer-sized handle, plus an enum for the horizontal and vertical
/// axes.
/// </summary>
internal struct HandleTableEntry
{
  public int Type;
  
  public int Index;
  
  public int Size;
  
  public nint Handle;
}
internal enum ScaleAxis
{
  Horizontal = 1,
  Vertical = 2
}
