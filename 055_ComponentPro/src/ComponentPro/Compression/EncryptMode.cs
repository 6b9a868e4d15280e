namespace ComponentPro.Compression
{
	/// <summary>
	/// The direction an entry cipher is set up for.
	/// </summary>
	internal enum EncryptMode
	{
		Encrypt = 0,
		Decrypt = 1
	}
}
