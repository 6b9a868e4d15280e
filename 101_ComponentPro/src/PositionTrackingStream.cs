/*
 * Wraps another stream and keeps its own position. Every read and write first moves the inner
 * stream back to that position if it differs, then records where the inner stream ended. This lets
 * the wrapper continue correctly when other code moves the same inner stream between calls, while
 * Length and the capability flags pass straight through.
 */
using System.IO;

internal class PositionTrackingStream : Stream
{
	public PositionTrackingStream(Stream innerStream)
	{
		this.innerStream = innerStream;
	}

	public override void Flush()
	{
		this.innerStream.Flush();
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		if (this.innerStream.Position != this.position)
		{
			this.innerStream.Position = this.position;
		}
		int result = this.innerStream.Read(buffer, offset, count);
		this.position = this.innerStream.Position;
		return result;
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		if (origin == SeekOrigin.Current)
		{
			// Current is resolved against this wrapper's own position, since the inner stream may
			// have moved; for example, an own position of 100 and an offset of 20 seeks to 120
			// from Begin.
			this.position = this.innerStream.Seek(this.position + offset, SeekOrigin.Begin);
		}
		else
		{
			this.position = this.innerStream.Seek(offset, origin);
		}
		return this.position;
	}

	public override void SetLength(long value)
	{
		this.innerStream.SetLength(value);
		// The inner stream may clamp its position when shrunk, so the tracked position is read
		// again.
		this.position = this.innerStream.Position;
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		if (this.innerStream.Position != this.position)
		{
			this.innerStream.Position = this.position;
		}
		this.innerStream.Write(buffer, offset, count);
		this.position = this.innerStream.Position;
	}

	public override bool CanRead
	{
		get
		{
			return this.innerStream.CanRead;
		}
	}

	public override bool CanSeek
	{
		get
		{
			return this.innerStream.CanSeek;
		}
	}

	public override bool CanWrite
	{
		get
		{
			return this.innerStream.CanWrite;
		}
	}

	public override long Length
	{
		get
		{
			return this.innerStream.Length;
		}
	}

	public override long Position
	{
		get
		{
			return this.position;
		}
		set
		{
			this.innerStream.Position = value;
			// Read back after setting so the tracked value matches what the inner stream accepted.
			this.position = this.innerStream.Position;
		}
	}

	private Stream innerStream;

	private long position;
}
