// Stands in for the BZip2 input stream the BZip2 engine reads through; SharpZipLib's BZip2InputStream does the work.
// The engine strips the "BZ" signature before it hands the data over, so it is put back in front here.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace ComponentPro.Compression
{
	internal class BZip2DecompressionStream : Stream
	{
		private static readonly byte[] Signature = { (byte)'B', (byte)'Z' };
		private readonly Stream input;
		private readonly BZip2InputStream decompressor;
		private bool streamEndReached;

		public BZip2DecompressionStream(Stream input)
		{
			this.input = input;
			decompressor = new BZip2InputStream(new SignaturePrefixStream(input)) { IsStreamOwner = false };
		}

		public bool get_IsStreamEndReached() { return streamEndReached; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (streamEndReached) return 0;
			int total = 0;
			while (total < count)
			{
				int read = decompressor.Read(buffer, offset + total, count - total);
				if (read <= 0) { streamEndReached = true; break; }
				total += read;
			}
			return total;
		}

		/// <summary>The compressed input's length and position: the engine reads how much of it was consumed.</summary>
		public override long Length => input.Length;
		public override long Position { get => input.Position; set => throw new NotSupportedException(); }
		public override bool CanRead => true;
		public override bool CanSeek => false;
		public override bool CanWrite => false;
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

		private sealed class SignaturePrefixStream : Stream
		{
			private readonly Stream input;
			private int prefixPosition;

			public SignaturePrefixStream(Stream input) { this.input = input; }

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = 0;
				while (prefixPosition < Signature.Length && n < count)
					buffer[offset + n++] = Signature[prefixPosition++];
				if (n < count) n += input.Read(buffer, offset + n, count - n);
				return n;
			}
			public override int ReadByte()
			{
				if (prefixPosition < Signature.Length) return Signature[prefixPosition++];
				return input.ReadByte();
			}
			public override bool CanRead => true;
			public override bool CanSeek => false;
			public override bool CanWrite => false;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}
}
