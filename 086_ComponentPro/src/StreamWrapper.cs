/*
 * Passes reads, writes, seeks, length, position and capability queries straight to an inner
 * stream, which BaseStream exposes. Disposing the wrapper closes the inner stream, so the wrapper
 * owns it once constructed.
 */
using System;
using System.IO;

internal class StreamWrapper : Stream {
	private Stream inner;
	/// <summary>
	/// Rejects null at construction, so every forwarded call has an inner stream to use.
	/// </summary>
	public StreamWrapper (Stream inner)
	{
		if (inner == null)
			throw new ArgumentNullException ("inner");
		this.inner = inner;
	}
	protected override void Dispose (bool disposing)
	{
		if (disposing)
			inner.Close ();
	}
	public override void Flush ()
	{
		inner.Flush ();
	}
	public override int Read (byte[] buffer, int offset, int count)
	{
		return inner.Read (buffer, offset, count);
	}
	public override int ReadByte ()
	{
		return inner.ReadByte ();
	}
	public override long Seek (long offset, SeekOrigin origin)
	{
		return inner.Seek (offset, origin);
	}
	public override void SetLength (long value)
	{
		inner.SetLength (value);
	}
	public override void Write (byte[] buffer, int offset, int count)
	{
		inner.Write (buffer, offset, count);
	}
	public override void WriteByte (byte value)
	{
		inner.WriteByte (value);
	}
	public Stream BaseStream => inner;
	public override bool CanRead => inner.CanRead;
	public override bool CanSeek => inner.CanSeek;
	public override bool CanWrite => inner.CanWrite;
	public override long Length => inner.Length;
	public override long Position {
		get {
			return inner.Position;
		}
		set {
			inner.Position = value;
		}
	}
}
