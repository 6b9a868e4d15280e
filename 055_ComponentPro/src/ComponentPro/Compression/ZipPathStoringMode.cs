namespace ComponentPro.Compression
{
	/// <summary>
	/// Zip Path storing mode.
	/// </summary>
	public enum ZipPathStoringMode
	{
		/// <summary>
		/// Does not include path in Zip archive.
		/// </summary>
		NoPath = 0,

		/// <summary>
		/// Stores relative path in Zip archive.
		/// </summary>
		RelativePath = 1,

		/// <summary>
		/// Stores full path in Zip archive.
		/// </summary>
		FullPath = 2,

		/// <summary>
		/// Stores full path with drive letter in Zip archive.
		/// </summary>
		FullPathIncludingDriveLetter = 3
	}
}
