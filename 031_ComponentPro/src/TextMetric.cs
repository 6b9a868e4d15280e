/// <summary>
/// Font metrics made up of eleven 32-bit integers followed by nine single-byte fields covering the
/// character range, style flags, pitch and family, and character set.
/// </summary>
internal struct TextMetric
{
  public int Height;
  
  public int Ascent;
  
  public int Descent;
  
  public int InternalLeading;
  
  public int ExternalLeading;
  
  public int AveCharWidth;
  
  public int MaxCharWidth;
  
  public int Weight;
  
  public int Overhang;
  
  public int DigitizedAspectX;
  
  public int DigitizedAspectY;
  
  /// <summary>
  /// Because these character fields are single bytes, only codes from 0 to 255 fit.
  /// </summary>
  public byte FirstChar;
  
  public byte LastChar;
  
  public byte DefaultChar;
  
  public byte BreakChar;
  
  public byte Italic;
  
  public byte Underlined;
  
  public byte StruckOut;
  
  public byte PitchAndFamily;
  
  public byte CharSet;
}
