using System;
using System.IO;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Passes all reads, writes and seeks to the underlying stream
	/// and closes it on disposal.
	/// </summary>
	class StreamWrapper : Stream
	{
		/// <summary>
		/// The underlying stream.
		/// </summary>
		private Stream baseStream;

		/// <summary>
		/// Initializes instance of the <c>StreamWrapper</c>.
		/// </summary>
		/// <param name="inner">The inner stream that is read or written to.</param>
		/// <exception cref="ArgumentNullException"><paramref name="inner"/> is
		/// <see langword="null"/>.</exception>
		public StreamWrapper(Stream inner)
		{
			if (inner == null)
				throw new ArgumentNullException("inner");

			baseStream = inner;
		}

		/// <summary>
		/// Closes the wrapped stream. Derived classes override this to keep it open.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				baseStream.Close();
		}

		public override void Flush()
		{
			baseStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return baseStream.Read(buffer, offset, count);
		}

		public override int ReadByte()
		{
			return baseStream.ReadByte();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return baseStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			baseStream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			baseStream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value)
		{
			baseStream.WriteByte(value);
		}

		/// <summary>
		/// Gets the underlying stream.
		/// </summary>
		public Stream BaseStream
		{
			get { return baseStream; }
		}

		public override bool CanRead
		{
			get { return baseStream.CanRead; }
		}

		public override bool CanSeek
		{
			get { return baseStream.CanSeek; }
		}

		public override bool CanWrite
		{
			get { return baseStream.CanWrite; }
		}

		public override long Length
		{
			get { return baseStream.Length; }
		}

		public override long Position
		{
			get { return baseStream.Position; }
			set { baseStream.Position = value; }
		}
	}
}
