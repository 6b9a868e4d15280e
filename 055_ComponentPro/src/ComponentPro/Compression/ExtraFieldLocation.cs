namespace ComponentPro.Compression
{
	/// <summary>
	/// Where a set of extra fields is written: the local file header or the central directory record. Fields may
	/// differ between the two (a Zip64 field carries only the values the record marks with all ones).
	/// </summary>
	internal enum ExtraFieldLocation
	{
		LocalHeader = 0,
		CentralDirectory = 1
	}
}
