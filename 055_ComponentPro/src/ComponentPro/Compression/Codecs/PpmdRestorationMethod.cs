namespace ComponentPro.Compression
{
	/// <summary>
	/// PPMd model restoration method, as stored in the top four bits of the PPMd header: a restarts the model when memory
	/// runs out, b cuts it off.
	/// </summary>
	internal enum PpmdRestorationMethod
	{
		a = 0,
		b = 1
	}
}
