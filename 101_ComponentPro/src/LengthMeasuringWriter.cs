/*
 * Wraps a BinaryWriter around a new c_hr stream and exposes that stream's Length.
 */
using System.IO;

internal class LengthMeasuringWriter : BinaryWriter
{
	public LengthMeasuringWriter() : base(new c_hr())
	{
	}

	public long Length
	{
		get
		{
			return BaseStream.Length;
		}
	}
}
