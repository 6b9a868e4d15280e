/// <summary>
/// Holds one cmap encoding record: platform id, encoding id and a 32-bit offset.
/// </summary>
internal struct CmapEncodingRecord
{
  public ushort PlatformId;
  
  public ushort EncodingId;
  
  public uint Offset;
}
