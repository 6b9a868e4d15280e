namespace ComponentPro.Compression
{
	/// <summary>
	/// Direction an engine is built for (InitializationMode in the readable parts): a compresses, b decompresses.
	/// </summary>
	internal enum c_de
	{
		a = 0,
		b = 1
	}
}
