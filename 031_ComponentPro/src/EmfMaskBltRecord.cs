/// <summary>
/// Holds the fields of an EMF MaskBlt record. These are the bounds and destination, then the source
/// position, transform and background colour, then the source bitmap offsets and sizes, and finally
/// the mask position and the mask bitmap offsets and sizes.
/// </summary>
internal struct EmfMaskBltRecord
{
  public c_GWN Header;
  
  public int BoundsLeft;
  
  public int BoundsTop;
  
  public int BoundsRight;
  
  public int BoundsBottom;
  
  public c_V9Q Destination;
  
  public int SourceX;
  
  public int SourceY;
  
  public c_BBR SourceTransform;
  
  public int SourceBackgroundColor;
  
  public int SourceUsage;
  
  /// <summary>
  /// Under the EMF format, each offset is counted from the start of the record and locates the
  /// bitmap header or its pixel bits.
  /// </summary>
  public int SourceBitmapInfoOffset;
  
  public int SourceBitmapInfoSize;
  
  public int SourceBitsOffset;
  
  public uint SourceBitsSize;
  
  public int MaskX;
  
  public int MaskY;
  
  public int MaskUsage;
  
  public int MaskBitmapInfoOffset;
  
  public int MaskBitmapInfoSize;
  
  public int MaskBitsOffset;
  
  public uint MaskBitsSize;
}
