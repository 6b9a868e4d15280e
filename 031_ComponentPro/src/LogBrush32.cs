/// <summary>
/// Brush description with style, colour and hatch, each stored as a 32-bit integer.
/// </summary>
internal struct LogBrush32
{
  public int Style;
  
  public int Color;
  
  public int Hatch;
}
