// Stands in for the BZip2 output stream the BZip2 engine writes through; SharpZipLib's BZip2OutputStream does the work.
// The engine writes the "BZ" signature itself, so the two signature bytes the package writes are not passed on.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace ComponentPro.Compression
{
	internal class BZip2CompressionStream : Stream
	{
		private readonly BZip2OutputStream compressor;

		/// <summary>blockSize is in units of 1000 bytes / 100 (the level times 100), as the engine passes it.</summary>
		public BZip2CompressionStream(Stream output, int blockSize)
		{
			int level = Math.Max(1, Math.Min(9, blockSize / 100));
			compressor = new BZip2OutputStream(new SignatureSkippingStream(output, 2), level) { IsStreamOwner = false };
		}

		public override void Write(byte[] buffer, int offset, int count) { compressor.Write(buffer, offset, count); }
		public override void Close() { compressor.Close(); base.Close(); }
		public override void Flush() { }
		public override bool CanRead => false;
		public override bool CanSeek => false;
		public override bool CanWrite => true;
		public override long Length => throw new NotSupportedException();
		public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }

		private sealed class SignatureSkippingStream : Stream
		{
			private readonly Stream output;
			private int toSkip;

			public SignatureSkippingStream(Stream output, int toSkip) { this.output = output; this.toSkip = toSkip; }

			public override void Write(byte[] buffer, int offset, int count)
			{
				int skip = Math.Min(toSkip, count);
				toSkip -= skip;
				if (count > skip) output.Write(buffer, offset + skip, count - skip);
			}
			public override void WriteByte(byte value) { if (toSkip > 0) toSkip--; else output.WriteByte(value); }
			public override void Flush() { }
			public override bool CanRead => false;
			public override bool CanSeek => false;
			public override bool CanWrite => true;
			public override long Length => throw new NotSupportedException();
			public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}
