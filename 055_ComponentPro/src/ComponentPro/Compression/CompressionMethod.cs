namespace ComponentPro.Compression
{
	/// <summary>
	/// Specifies the compression method.
	/// </summary>
	public enum CompressionMethod : ushort
	{
		/// <summary>
		///	Store files within the archive as is. No compression applied.
		/// </summary>
		None = 0,

		/// <summary>
		///	Deflate compression method is standard compression method of Zip
		///	files as specified in PKWare's APPNOTE.TXT
		/// </summary>
		Deflate = 0x8,

		/// <summary>
		/// Bzip2 compression method.
		/// </summary>
		BZIP2 = 0xc,

		/// <summary>
		/// PPMd comrpession method.
		/// </summary>
		PPMd = 0x62,
	}
}
