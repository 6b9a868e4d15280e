/// <summary>
/// Keeps a byte array reference and returns that same array.
/// </summary>
internal class DataBlock
{
	public byte[] Data {
		get { return data; }
	}

	public DataBlock(byte[] data)
	{
		this.data = data;
	}

	private byte[] data;
}
