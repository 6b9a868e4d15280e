/*
 * Base for handshake messages. It writes the four-byte header that every handshake message starts
 * with, and turns received bytes into the matching message object. Length in subclasses includes
 * the header, so Write subtracts 4 to get the body length; subclasses call base.Write and put
 * their body after the header.
 */
using System.Net.Sockets;

abstract class HandshakeMessage : TlsMessage
{
	c_KJ messageType;

	public override void Write(byte[] buffer, int offset)
	{
		// The body length goes out as three big-endian bytes. Example: Length 300 gives a body of
		// 296, written as 0x00 0x01 0x28.
		int bodyLength = Length - 4;
		buffer[offset++] = (byte)messageType;
		buffer[offset++] = (byte)((bodyLength >> 16) & 0xFF);
		buffer[offset++] = (byte)((bodyLength >> 8) & 0xFF);
		buffer[offset++] = (byte)(bodyLength & 0xFF);
	}

	public c_KJ MessageType { get { return messageType; } }

	public HandshakeMessage(c_KJ type)
		: base(c_JJ.C)
	{
		messageType = type;
	}

	public static HandshakeMessage Parse(byte[] buffer, int offset, int length)
	{
		// The first byte selects the message class, and each class gets the whole buffer, offset
		// and length. An unlisted type returns null, which the caller must handle.
		switch (buffer[offset])
		{
			case 0x00:
				return new HelloRequestMessage(buffer, offset, length);
			case 0x01:
				return new c_AJ(buffer, offset, length);
			case 0x02:
				return new c_BJ(buffer, offset, length);
			case 0x0B:
				return new c_CJ(buffer, offset, length);
			case 0x0C:
				return new c_FJ(buffer, offset, length);
			case 0x0D:
				return new c_EJ(buffer, offset, length);
			case 0x0E:
				return new c_GJ(buffer, offset, length);
			case 0x0F:
				return new c_DJ(buffer, offset, length);
			case 0x10:
				return new c_HJ(buffer, offset, length);
			case 0x14:
				return new c_IJ(buffer, offset, length);
		}
		return null;
	}
}
