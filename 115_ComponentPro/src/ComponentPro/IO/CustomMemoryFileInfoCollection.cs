namespace ComponentPro.IO
{
  /// <summary>
  /// A collection of CustomMemoryFileInfo objects.
  /// </summary>
	public class CustomMemoryFileInfoCollection : FileInfoCollection<CustomMemoryFileInfo>
	{
    /// <summary>
    /// Initializes a new instance of the CustomMemoryFileInfoCollection class.
    /// </summary>
    public CustomMemoryFileInfoCollection()
		{
		}
	}
}
