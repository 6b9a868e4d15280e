/// <summary>
/// Holds replies from the SFTP server.
/// </summary>
class SftpResponse
{
	/// <summary>
	/// The byte array is kept as passed in, not copied.
	/// </summary>
	byte[] data;

	/// <summary>
	/// Received data.
	/// </summary>
	public byte[] Data
	{
		get { return data; }
	}

	/// <summary>
	/// Initializes new instance of <see cref="SftpResponse"/> class.
	/// </summary>
	public SftpResponse(byte[] data)
	{
		this.data = data;
	}
}
