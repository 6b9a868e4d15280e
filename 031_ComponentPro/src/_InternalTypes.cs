/// <summary>
/// Load progress states: none, loading, loaded or failed.
/// </summary>
internal enum LoadState
{
  None = 0,
  Loading = 1,
  Loaded = 2,
  Failed = 3
}
/// <summary>
/// Element kinds step by 256, so the low byte of each value stays zero.
/// </summary>
internal enum ElementKind
{
  None = 0,
  Text = 256,
  Image = 512,
  Line = 768,
  Rectangle = 1024,
  Ellipse = 1280,
  Path = 1536,
  Polygon = 1792,
  Table = 2048,
  Group = 2304
}
internal interface IContentHandler
{
  void Handle(c_HBT content);
}
