namespace ComponentPro.Compression
{
	/// <summary>
	/// Signatures and fixed sizes of the ZIP end records (APPNOTE 4.3.14 to 4.3.16).
	/// </summary>
	internal static class ZipConstants
	{
		public const int EndOfCentralDirectorySize = 22;
		public const uint Zip64EndOfCentralDirectorySignature = 0x06064b50;
		public const int Zip64EndOfCentralDirectorySize = 56;
		public const uint Zip64LocatorSignature = 0x07064b50;
		public const int Zip64LocatorSize = 20;
	}
}
