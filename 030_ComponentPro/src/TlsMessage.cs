/*
 * Base for messages: Write must emit exactly Length bytes, and ToArray relies on this to size its
 * new array.
 */
using System.Net.Sockets;

abstract class TlsMessage
{
	c_JJ contentType;
	public abstract int Length { get; }
	public c_JJ ContentType { get { return contentType; } }

	public abstract void Write(byte[] buffer, int offset);

	public byte[] ToArray()
	{
		byte[] buffer = new byte[Length];
		Write(buffer, 0);
		return buffer;
	}

	public TlsMessage(c_JJ type)
	{
		contentType = type;
	}
}
