/// <summary>
/// Zip compression levels valued 0 to 9, alongside a browser event delegate and three 16-bit font
/// metrics.
/// </summary>
internal enum ZipCompressionLevel
{
  NoCompression = 0,
  BestSpeed = 1,
  BelowNormal = 3,
  Normal = 5,
  AboveNormal = 7,
  Best = 9
}
internal delegate void BrowserEventHandler(object sender, c_VSO e);
internal struct FontVerticalMetrics
{
  public short Ascender;
  
  public short Descender;
  
  public short LineGap;
}
