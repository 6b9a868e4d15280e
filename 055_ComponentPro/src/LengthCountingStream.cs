using System.IO;

// A stream that discards written data and only counts the number of bytes written.
internal sealed class LengthCountingStream : MemoryStream
{
	private long m_length;

	public override void Write(byte[] buffer, int offset, int count)
	{
		// Only the count is kept and the bytes are never stored, so Length reports the total
		// written.
		m_length += count;
	}

	public override long Length
	{
		get
		{
			return m_length;
		}
	}
}
