/// <summary> <p>Stores the SFTP handle byte data.</p> </summary>

internal class c_bo
{
	/// <summary> Defines the SFTP handle byte array value. </summary>

	private byte[] value;
	/// <summary> Initializes a new instance of c_bo according to the specified handle byte data. </summary>
	/// <param name="value">Handle byte data.</param>

	public c_bo(byte[] value)
	{
		// The array is kept as given and not copied.
		this.value = value;
	}
	/// <summary> Gets the SFTP handle byte array value. </summary>

	public byte[] Value
	{
		get
		{
			return this.value;
		}
	}
}
