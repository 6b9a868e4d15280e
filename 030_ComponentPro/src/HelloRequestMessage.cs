/*
 * A handshake message with an empty body: it is only the four-byte header, and the parsing
 * constructor reads nothing from the buffer.
 */
using System.Net.Sockets;

using ComponentPro.Net;

class HelloRequestMessage : HandshakeMessage
{
	public override int Length { get { return 4; } }
    public override void Write(byte[] buffer, int offset) 
{ 
base.Write(buffer, offset); 
} 

	 public HelloRequestMessage(byte[] buffer, int offset, int length)
		: base(c_KJ.A)
	{
	}
	public HelloRequestMessage()
		: base(c_KJ.A)
	{
	}
}
