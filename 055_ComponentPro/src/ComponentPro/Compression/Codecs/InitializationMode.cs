namespace ComponentPro.Compression
{
	/// <summary>
	/// Direction an engine is built for (InitializationMode in the readable parts): a compresses, b decompresses.
	/// </summary>
	internal enum InitializationMode
	{
		a = 0,
		b = 1
	}
}
