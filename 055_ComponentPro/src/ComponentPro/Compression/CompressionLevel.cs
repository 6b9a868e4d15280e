namespace ComponentPro.Compression
{
	/// <summary>
	///	Specifies available compression levels.
	/// </summary>
	public enum CompressionLevel
	{
		/// <summary>
		///	No compression; store files within the archive (if zip archives)
		///	as is.
		/// </summary>
		None = 0,

		/// <summary>
		///	Lower compression level. Use if faster compression speed and reasonable
		///	compression ratio is required.
		/// </summary>
		Low,

		/// <summary>
		///	Medium compression level. Use if medium compression speed and
		///	medium compression ratio is desirable.
		/// </summary>
		Medium,

		/// <summary>
		///	High compression level. Usually results in best compression ratio
		///	have lowest speed.
		/// </summary>
		High,
	}
}
