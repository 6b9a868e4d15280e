using System;
using System.Text;
using ComponentPro.Net;

/// <summary> <p>Represents a SftpPacket which can be sent on the request-response model defined by the SFTP protocol specification.</p> </summary>

internal abstract class c_bq : c_hg
{
	/// <summary> 

	///  <para>Invokes the packet-specific processing required to handle reply packets. This method is for internal use only and should not be used directly in your code.</para>
	/// </summary>

	public abstract c_hg c_fc6d76e2(byte[] data, int offset, int length, Encoding encoding);
	/// <summary> 

	///  <para>Gets the type of the reply packet expected for this request. This member is for internal use only and should not be used directly in your code.</para>
	/// </summary>

	public abstract Type SftpPacketType { get; }
	/// <summary> Initializes a new instance of c_bq according to the specified type identifier. </summary>
	/// <param name="packetType">Packet type identifier.</param>

	protected c_bq(byte packetType)
	{
		// Stores the request's packet type in the shared field used as the trace type when its
		// reply is processed.
		this.a = packetType;
	}
}
