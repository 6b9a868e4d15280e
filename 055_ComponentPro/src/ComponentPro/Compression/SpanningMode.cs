namespace ComponentPro.Compression
{
	/// <summary>
	/// Spanning mode.
	/// </summary>
	public enum SpanningMode
	{
		/// <summary>
		/// Creates a single volume.
		/// </summary>
		None = 0,

		/// <summary>
		/// Creates a multi-volume spanned archive.
		/// </summary>
		Spanning = 1,

		/// <summary>
		/// Creates a multi-volume Zip64-comatible Zip file.
		/// </summary>
		Splitting = 2,
	}
}
