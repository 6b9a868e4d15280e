namespace ComponentPro.Compression
{
	/// <summary>
	/// PPMd model restoration method, as stored in the top four bits of the PPMd header: Restart restarts the model when memory
	/// runs out, CutOff cuts it off.
	/// </summary>
	internal enum PpmdRestorationMethod
	{
		Restart = 0,
		CutOff = 1
	}
}
