namespace ComponentPro.Compression
{
	/// <summary>
	/// Specifies the Zip64 mode.
	/// </summary>
	public enum Zip64Mode
	{
		/// <summary>
		/// Do not use Zip64.
		/// </summary>
		Disabled = 0,

		/// <summary>
		/// Use Zip64 only with files that require Zip64.
		/// </summary>
		Auto = 1,

		/// <summary>
		/// Always write Zip64 extra field in file and archive header.
		/// </summary>
		Always = 2,
	}
}
