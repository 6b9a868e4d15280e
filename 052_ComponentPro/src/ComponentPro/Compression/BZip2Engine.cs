using System;
using System.IO;
using System.Text;

using ComponentPro.IO;

namespace ComponentPro.Compression
{

	/// <summary>
	/// Handles compression of data using BZip2.
	/// </summary>
	internal class BZip2Engine : CompressionEngine
	{
		/// <summary>
		/// Chunk size used when copying between streams.
		/// </summary>
		private const int BUFFER_SIZE = 2048;

		bool initialized;

		readonly byte compressionLevel;
		readonly InitializationMode initializationMode;

		BZip2InputStream _inStream;
		BZip2OutputStream _outStream;
		MemoryStream _sourceStream;
		MemoryStream _streamWrapper;

		byte[] buffer = new byte[BUFFER_SIZE];

		/// <summary>
		/// Initializes a new instance of the <see cref="BZip2Engine"/> class.
		/// </summary>
		/// <param name="compressionLevel">The level of compression.</param>
		public BZip2Engine(
			InitializationMode initMode,
			byte compressionLevel,
			ProgressFileItem fileItem,
			bool fileProgressReporting)
			: base(fileItem, fileProgressReporting)
		{
			this.initialized = true;
			this.compressionLevel = compressionLevel;
			this.initializationMode = initMode;

			if (initMode == InitializationMode.Compress)
			{
				// The output stream is prefixed with "BZ", and Decompress strips those two bytes
				// again before BZip2InputStream reads the data.
				_streamWrapper = new MemoryStream();
				_streamWrapper.Write(Encoding.ASCII.GetBytes("BZ"), 0, 2);
				// The stream is given compressionLevel times 100.
				_outStream = new BZip2OutputStream(_streamWrapper, compressionLevel * 100);
			}
			else
			{
				_sourceStream = new MemoryStream();
			}
		}
		

		/// <summary>
		/// Compress the given buffer.
		/// </summary>
		/// <param name="sourceSizeInBytes">The size of the input buffer in bytes.</param>
		/// <param name="lastBuffer">Whether this is the last sourceBuffer of the source stream.</param>
		/// <param name="sourceBuffer">The buffer containing the uncompressed data to be compressed.</param>
		/// <param name="destinationSizeInBytes">The size of the output buffer in bytes.</param>
		/// <param name="destinationBuffer">The buffer for receiving the compressed data.</param>
		/// <returns>True if the compression is successful.</returns>
		public override bool Compress(
			uint crc32,
			long sourceSizeInBytes, 
			bool lastBuffer, 
			byte[] sourceBuffer, 
			ref long destinationSizeInBytes, 
			ref byte[] destinationBuffer)
		{
			if (!this.initialized || this.initializationMode != InitializationMode.Compress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			MemoryStream uncompressedStream = new MemoryStream(sourceBuffer, 0, (int)sourceSizeInBytes);
				
			ReadAllFromStreamToStream(uncompressedStream, this._outStream);
			// Only the last buffer closes the BZip2 stream, which flushes the final block. Earlier
			// calls hand back whatever has been written so far and then empty the wrapper.
			if (lastBuffer)
			{
				this._outStream.Close();
				destinationBuffer = this._streamWrapper.ToArray();
				destinationSizeInBytes = destinationBuffer.Length;
			}
			else
			{
				destinationBuffer = this._streamWrapper.ToArray();
				this._streamWrapper.SetLength(0);

				destinationSizeInBytes = destinationBuffer.Length;
			}

			return true;
		}

		public override bool Decompress(
			long position,
			int sourceSizeInBytes, 
			bool useFixedDestinationSize, 
			byte[] sourceBuffer, 
			out long destinationSizeInBytes)
		{
			destinationSizeInBytes = 0;

			if (!this.initialized || this.initializationMode != InitializationMode.Decompress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			byte[] newBuf;
			// The first chunk must begin with the two "BZ" bytes, and sourceSizeInBytes must be at
			// least 2.
			if (this._inStream == null)
			{
				// We cut the 'BZ' magic entry, because the BZip2InputStream already expects the stream to be without them,
				// but we put back in at compression time.
				this._sourceStream.Write(sourceBuffer, 2, sourceSizeInBytes - 2);
				this._sourceStream.Seek(0, SeekOrigin.Begin);


				this._inStream = new BZip2InputStream(this._sourceStream);
			}
			else
			{
				// Keeps the bytes not yet read from earlier chunks, then appends the new chunk so
				// the decoder sees one contiguous stream.
				newBuf = new byte[this._sourceStream.Length - this._sourceStream.Position];
				this._sourceStream.Read(newBuf, 0, (int)(this._sourceStream.Length - this._sourceStream.Position));

				this._sourceStream.Seek(0, SeekOrigin.Begin);
				this._sourceStream.SetLength(0);
				this._sourceStream.Write(newBuf, 0, newBuf.Length);

				this._sourceStream.Write(sourceBuffer, 0, sourceSizeInBytes);
				this._sourceStream.Seek(0, SeekOrigin.Begin);
			}

			byte[] uncompressedBlockData;
			// When useFixedDestinationSize is false, only one Read of up to _inStream.Length bytes
			// is made. Otherwise the stream is drained until Read returns 0.
			if (!useFixedDestinationSize)
			{
				MemoryStream _fixedStream = new MemoryStream();
				ReadAllFromStreamToStream(this._inStream, _fixedStream, (int)this._inStream.Length);
				uncompressedBlockData = _fixedStream.ToArray();
				destinationSizeInBytes = uncompressedBlockData.Length;
			}
			else
			{
				MemoryStream _destStream = new MemoryStream();
				ReadAllFromStreamToStream(this._inStream, _destStream);

				uncompressedBlockData = _destStream.ToArray();
				destinationSizeInBytes = uncompressedBlockData.Length;
			}

			// The abort flag from the handler is ignored here.
			bool abort;
			this.OnDecompressedBufferReadyEvent(
				uncompressedBlockData, 
				position,
				uncompressedBlockData.Length, 
				out abort);

			return true;
		}

		public override bool Decompress(
			long position,
			int sourceSizeInBytes,
			ref byte[] sourceBuffer,
			out long destinationSizeInBytes,
			out bool outputBufferSizeModified)
		{
			destinationSizeInBytes = 0;
			long copiedDataSize = 0;

			if (!this.initialized || this.initializationMode != InitializationMode.Decompress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			if (this._inStream == null)
			{
				// We cut the 'BZ' magic entry, because the BZip2InputStream already expects the stream to be without them,
				// but we put back in at compression time.
				this._sourceStream.Write(sourceBuffer, 2, sourceSizeInBytes - 2);
				this._sourceStream.Seek(0, SeekOrigin.Begin);


				this._inStream = new BZip2InputStream(this._sourceStream);
				// Accounts for the two stripped "BZ" bytes when locating the end of this stream
				// within sourceBuffer.
				copiedDataSize += 2;
			}
			else
			{
				// Unlike the other overload, bytes left unread from the previous chunk are
				// discarded here.
				this._sourceStream.SetLength(0);
				this._sourceStream.Write(sourceBuffer, 0, sourceSizeInBytes);
				this._sourceStream.Seek(0, SeekOrigin.Begin);
			}

			MemoryStream _destStream = new MemoryStream();
			long decompressedSize = ReadAllFromStreamToStream(this._inStream, _destStream, (int)this._inStream.Length);

			copiedDataSize += this._inStream.Position;

			byte[] uncompressedBlockData = _destStream.ToArray();
			destinationSizeInBytes = decompressedSize;
			bool abort;
			this.OnDecompressedBufferReadyEvent(
				uncompressedBlockData, 
				position,
				(int)decompressedSize, 
				out abort);
			
			// Once the end-of-stream marker is reached, the tail of sourceBuffer after the
			// consumed bytes is returned for the caller.
			outputBufferSizeModified = this._inStream.endOfBlockMagicReached;
			if (outputBufferSizeModified)
			{
				int newSize = (int)(sourceBuffer.Length - copiedDataSize);
				byte[] outBuffer = new byte[newSize];
				Buffer.BlockCopy(sourceBuffer, (int)copiedDataSize, outBuffer, 0, newSize);
				sourceBuffer = outBuffer;
			}
			else
			{
				byte[] remaining = new byte[this._sourceStream.Length - this._sourceStream.Position];
				this._sourceStream.Read(remaining, 0, (int)(this._sourceStream.Length - this._sourceStream.Position));
				sourceBuffer = remaining;
			}

			return true;
		}
        
		/// <summary>
		/// Call when the decompression is done, to clean up all allocated resources.
		/// </summary>
		public override void Dispose()
		{
			this.initialized = false;
			this._inStream = null;
		}


		#region Private methods

		/// <summary>
		/// Copies until Read returns 0 and returns the total byte count.
		/// </summary>
		int ReadAllFromStreamToStream(Stream inStream, Stream outStream)
		{
			int read;
			int written = 0;

			while ((read = inStream.Read(this.buffer, 0, BUFFER_SIZE)) > 0)
			{
				written += read;
				outStream.Write(this.buffer, 0, read);
			}

			return written;
		}

		/// <summary>
		/// Performs a single Read, so fewer than numOfBytesToCopy bytes may be copied. The shared
		/// buffer is replaced by a larger one only when the request exceeds BUFFER_SIZE.
		/// </summary>
		int ReadAllFromStreamToStream(Stream inStream, Stream outStream, int numOfBytesToCopy)
		{
			byte[] buffer;
			if (numOfBytesToCopy > BUFFER_SIZE)
				buffer = new byte[numOfBytesToCopy];
			else
				buffer = this.buffer;

			int read = inStream.Read(buffer, 0, numOfBytesToCopy);
			outStream.Write(buffer, 0, read);

			return read;
		}

		#endregion

	}

}
