/*
 * Wraps a WinRT IRandomAccessStream as a .NET Stream. Reading and writing are allowed only where
 * both the FileAccess given at construction and the underlying stream permit them. Seeking, length
 * and position pass straight through without any access check. Disposing releases both the adapter
 * stream and the random-access stream.
 */
using System;
using System.IO;
using Windows.Storage.Streams;

namespace ComponentPro.IO
{
	/// <summary>
	/// CmnFileStreamSwitcher wraps a random access stream and allows reading and writing only as the requested access permits.
	/// </summary>
	sealed class CmnFileStreamSwitcher : Stream
	{
		bool canRead;
		bool canWrite;
		private readonly IRandomAccessStream _raStream;
		private readonly string _name;
		private readonly Stream _fileStream;

		public CmnFileStreamSwitcher(IRandomAccessStream stream, string name, FileMode fileMode, FileAccess fileAccess)
		{
			this._name = name;
			this._raStream = stream;
			this._fileStream = stream.AsStream();
			// Append moves to the end before any write, so writes extend the existing content.
			if (fileMode == FileMode.Append)
				_fileStream.Seek(0, SeekOrigin.End);
			// A flag not set by the matching case stays false. For example, Write access leaves
			// canRead false even if the stream itself is readable.
			switch (fileAccess)
			{
				case FileAccess.Read:
					this.canRead = _raStream.CanRead;
					break;
				case FileAccess.Write:
					this.canWrite = _raStream.CanWrite;
					break;
				case FileAccess.ReadWrite:
					canRead = _raStream.CanRead;
					this.canWrite = _raStream.CanWrite;
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_fileStream.Dispose();
				_raStream.Dispose();
			}
		}

		public override void Flush()
		{
			// On a stream that is not writable, Flush does nothing instead of throwing.
			if (canWrite)
				_fileStream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (!canRead)
				throw new NotSupportedException("The stream is not readable.");
			return _fileStream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return _fileStream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			if (!canWrite)
				throw new NotSupportedException("The stream is not writable.");
			_fileStream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (!canWrite)
				throw new NotSupportedException("The stream is not writable.");
			_fileStream.Write(buffer, offset, count);
		}

		public override bool CanRead { get { return canRead; } }
		/// <summary>
		/// Seeking is always reported as supported and is not limited by the requested access.
		/// </summary>
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return canWrite; } }
		public string Name { get { return _name; } }
		public override long Length { get { return _fileStream.Length; } }
		public override long Position
		{
			get
			{
				return _fileStream.Position;
			}
			set
			{
				_fileStream.Position = value;
			}
		}
	}
}
