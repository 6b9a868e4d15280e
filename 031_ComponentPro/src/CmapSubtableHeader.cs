/// <summary>
/// Holds cmap subtable header fields, each an unsigned 16-bit value.
/// </summary>
internal struct CmapSubtableHeader
{
  public ushort Format;
  
  public ushort Length;
  
  public ushort Language;
  
  public ushort FirstCode;
  
  public ushort EntryCount;
}
