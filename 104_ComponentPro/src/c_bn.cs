using ComponentPro.IO;

/// <summary> <p>Represents a reply packet that describes the disk space of a file system.</p> </summary>

internal abstract class c_bn : c_hg
{
	/// <summary> 

	///  <para>Creates the disk space information described by the reply. This member is for internal use only and should not be used directly in your code.</para>
	/// </summary>

	public abstract ComponentPro.Net.SftpFileSystemInfo c_556abf56();
	/// <summary> Initializes a new instance of c_bn according to the specified type identifier. </summary>
	/// <param name="packetType">Packet type identifier.</param>

	protected c_bn(byte packetType)
	{
		// Stores the type identifier of the reply packet in the shared packet type field.
		this.a = packetType;
	}
}
