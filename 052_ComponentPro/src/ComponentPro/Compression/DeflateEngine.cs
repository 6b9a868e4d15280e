/*
 * Drives a ZLibEnvironment to deflate or inflate data chunk by chunk. The constructor fixes the
 * direction, and each public method throws ZipException if it is called in the other mode or after
 * Dispose. Compress takes one chunk per call, sync-flushing until the last chunk, and leaves the
 * zlib header and trailing checksum out of the size it reports. Both Decompress forms run Inflate
 * in a loop over a 1 MiB output window and raise the decompressed-buffer event for each filled
 * portion.
 */
using System;
using System.Text;

using ComponentPro.IO;

namespace ComponentPro.Compression
{
	internal class DeflateEngine : CompressionEngine
	{
		const int Z_STREAM_END = 1;
		const int Z_BUF_ERROR = -5;
		const int MAX_WBITS = 15;

		bool initialized;

		readonly InitializationMode initMode;
		readonly byte compLevel;
		readonly ZLibEnvironment zEnvironment = new ZLibEnvironment();

		public DeflateEngine(
			InitializationMode initMode,
			byte compressionLevel,
			bool useRAWDeflate,
			ProgressFileItem fileItem,
			bool fileProgressReporting)
			: base(fileItem, fileProgressReporting)
		{
			this.initialized = true;
			
			
			// Compress mode clears the output bookkeeping and then sets up the deflater. It
			// creates a deflater if none exists, re-creates it if its level differs from the one
			// requested, and otherwise resets it.
			if (initMode == InitializationMode.Compress)
			{
				zEnvironment.NextOut = null;
				zEnvironment.AvailableOut = 0;
				zEnvironment.TotalOut = 0L;
			
				try
				{
					if (zEnvironment.InternalState == null)
					{
						zEnvironment.DeflateInit(compressionLevel);
					}
					else
					{
						if (zEnvironment.InternalState.Level != compressionLevel)
						{
							zEnvironment.DeflateEnd();
							zEnvironment.DeflateInit(compressionLevel);
						}
						else
						{
							zEnvironment.InternalState.DeflateResetKeep(zEnvironment);
						}
					}
				}
				catch
				{
					// If init or reset fails, the deflate state is released before the exception
					// propagates.
					zEnvironment.DeflateEnd();
					throw;
				}
				
				this.initMode = InitializationMode.Compress;
			}
			else
			{
				zEnvironment.NextOut = null;
				zEnvironment.AvailableOut = 0;
				zEnvironment.TotalOut = 0L;
				zEnvironment.InflateInit();
				this.initMode = InitializationMode.Decompress;
			}

			this.compLevel = compressionLevel;

			if (useRAWDeflate)
				zEnvironment.InflateInit(-MAX_WBITS);
		}

		public override bool Compress(
			uint crc32,
			long sourceSizeInBytes, 
			bool lastBuffer, 
			byte[] sourceBuffer, 
			ref long destinationSizeInBytes,
			ref byte[] destinationBuffer)
		{
			if (!initialized || initMode != InitializationMode.Compress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			long size = 0;

			const int ZLIB_HEADER_SIZE = 12;
			// The output capacity is the input size plus 10% plus 12 bytes, rounded up to a
			// multiple of 256. For 1000 input bytes: 1000 + 100 + 12 + 255 = 1367, 1367 / 256 = 5,
			// and 5 × 256 = 1280. destinationBuffer is expected to hold at least that many bytes.
			int size2 = (int)((((int)sourceSizeInBytes + (int)(sourceSizeInBytes / 10) + ZLIB_HEADER_SIZE + 255) / 256) * 256);

			zEnvironment.NextIn = sourceBuffer;
			zEnvironment.AvailableIn = (int)sourceSizeInBytes;
			zEnvironment.NextOut = destinationBuffer;
			zEnvironment.AvailableOut = size2;
			zEnvironment.NextInIndex = 0;
			zEnvironment.NextOutIndex = 0;
			// TotalOut is saved before deflating so that the bytes written by this call alone can
			// be worked out afterwards.
			size = zEnvironment.TotalOut;

			// Z_FINISH is used only for the last buffer; every other
			// call uses SYNC_FLUSH.
			if (!lastBuffer)
			{
				if (zEnvironment.Deflate(ZLibEnvironment.SYNC_FLUSH) < 0) 
				{
					return false;
				}
			}
			else
			{
				if (zEnvironment.Deflate(ZLibEnvironment.Z_FINISH) < 0) 
				{
					return false;
				}
			}

			// A destinationSizeInBytes of zero on entry marks the first chunk. Its first two
			// output bytes, the zlib header, are shifted off and left out of the reported size.
			if (destinationSizeInBytes == 0)
			{
				// Skip over the zlib header
				Array.Copy(destinationBuffer, 2, destinationBuffer, 0, destinationBuffer.Length - 2);

				destinationSizeInBytes = zEnvironment.TotalOut - size - 2;
			}
			else
			{
				destinationSizeInBytes = zEnvironment.TotalOut - size;
			}

			// Skip over the checksum
			if (lastBuffer && compLevel > 0)
				destinationSizeInBytes -= 4;

			return true;
		}

		public override bool Decompress(
			long position,
			int sourceSizeInBytes,
			bool useFixedDestinationSize,
			byte[] sourceBuffer,
			out long destinationSizeInBytes)
		{
			if (!initialized || initMode != InitializationMode.Decompress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			destinationSizeInBytes = 0;

			if (sourceSizeInBytes <= 0)
				return false;
			
			zEnvironment.NextIn = sourceBuffer;
			zEnvironment.AvailableIn = sourceSizeInBytes;
			int size = 1048576;
			byte[] _nextOut = new byte[size];
			zEnvironment.NextOut = _nextOut;
			zEnvironment.AvailableOut = size;
			
			// On the first chunk, the data is shifted right to make room for a two-byte zlib
			// header for level 1. sourceBuffer therefore needs two spare bytes past
			// sourceSizeInBytes, or Array.Copy throws.
			if (zEnvironment.TotalIn == 0)
			{
				Array.Copy(sourceBuffer, 0, sourceBuffer, 2, sourceSizeInBytes);
				ushort header = (ushort)CalcZLibHeader(1);
				byte[] headerBytes = BitConverter.GetBytes(header);
				Array.Copy(headerBytes, 0, sourceBuffer, 0, 2);
				zEnvironment.AvailableIn = sourceSizeInBytes + 2;
			}

			try
			{
				zEnvironment.NextInIndex = 0;
				zEnvironment.NextOutIndex = 0;
			
				while (true)
				{
					int error = zEnvironment.Inflate(ZLibEnvironment.Z_NO_FLUSH);
				
					if (error < 0 && error != Z_BUF_ERROR)
					{
						return false;
					}

					// Z_BUF_ERROR means inflate could make no progress with the input it has, and
					// that ends the call with success.
					if (error == Z_BUF_ERROR)
						return true;
				
					destinationSizeInBytes += zEnvironment.NextOut.Length - zEnvironment.AvailableOut;

					bool abort;
					// The event receives the shared window, so a handler must take its bytes
					// before returning, because the next pass overwrites the window from index 0.
					// The position passed is the start offset plus the running total, including
					// this block.
					OnDecompressedBufferReadyEvent(
						zEnvironment.NextOut, 
						position + destinationSizeInBytes,
						zEnvironment.NextOut.Length - zEnvironment.AvailableOut, 
						out abort);
					if (abort)
						return false;

					// When the input is fully consumed and the window still has room, nothing more
					// is pending, so the loop stops.
					if (zEnvironment.AvailableIn == 0 && zEnvironment.AvailableOut > 0)
						// Inflation done
						break;

					// Reset for the next consumption
					zEnvironment.NextOutIndex = 0;
					zEnvironment.AvailableOut = zEnvironment.NextOut.Length;
				}
			}
			catch
			{
				// On any exception, the inflate state is released before the exception propagates.
				zEnvironment.InflateEnd();
				throw;
			}

			return true;

		}

		public override bool Decompress(
			long position,
			int sourceSizeInBytes,
			ref byte[] sourceBuffer,
			out long destinationSizeInBytes, out bool outputBufferSizeModified)
		{
			if (!initialized || initMode != InitializationMode.Decompress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			destinationSizeInBytes = 0;
			outputBufferSizeModified = false;

			if (sourceSizeInBytes <= 0)
				return false;
			
			zEnvironment.NextIn = sourceBuffer;
			zEnvironment.AvailableIn = sourceSizeInBytes;
			int size = 1048576;
			byte[] _nextOut = new byte[size];
			zEnvironment.NextOut = _nextOut;
			zEnvironment.AvailableOut = size;
			
			try
			{
				zEnvironment.NextInIndex = 0;
				zEnvironment.NextOutIndex = 0;
			
				while (true)
				{
					int error = zEnvironment.Inflate(ZLibEnvironment.Z_NO_FLUSH);
				
					if (error < 0 && error != Z_BUF_ERROR)
					{
						return false;
					}

					if (error == Z_BUF_ERROR)
					{
						// When the input runs out before the stream ends, sourceBuffer becomes
						// empty to show the caller that everything was consumed.
						sourceBuffer = new byte[0];
						return true;
					}
				
					destinationSizeInBytes += zEnvironment.NextOut.Length - zEnvironment.AvailableOut;

					bool abort;
					OnDecompressedBufferReadyEvent(
						zEnvironment.NextOut, 
						position + destinationSizeInBytes,
						zEnvironment.NextOut.Length - zEnvironment.AvailableOut, 
						out abort);
					if (abort)
						return false;

					if (zEnvironment.AvailableIn == 0 && zEnvironment.AvailableOut > 0)
					{
						// Inflation done
						sourceBuffer = new byte[0];
						break;
					}

					// At stream end, the input bytes after NextInIndex were not used by this
					// stream. They are copied into a new array returned through sourceBuffer, with
					// outputBufferSizeModified set. For example, with 500 input bytes and
					// NextInIndex at 420, the last 80 bytes come back.
					if (error == Z_STREAM_END)
					{
						int unconsumedDataSize = sourceSizeInBytes - zEnvironment.NextInIndex;
						byte[] outBuffer = new byte[unconsumedDataSize];
						Buffer.BlockCopy(sourceBuffer, zEnvironment.NextInIndex, outBuffer, 0, unconsumedDataSize);
						sourceBuffer = outBuffer;
						outputBufferSizeModified = true;
						return true;
					}

					// Reset for the next consumption
					zEnvironment.NextOutIndex = 0;
					zEnvironment.AvailableOut = zEnvironment.NextOut.Length;
				}
			}
			catch
			{
				zEnvironment.InflateEnd();
				throw;
			}

			return true;

		}

		public override void Dispose()
		{
			if (initMode == InitializationMode.Decompress)
				zEnvironment.InflateEnd();

			this.initialized = false;
		}

		/// <summary>
		/// Rounds a ratio-scaled buffer size to the nearest power of two. With uncompressed 3000,
		/// compressed 1000 and bufferSize 1024: (1 + 3) × (1024 + 512 + 267) = 7212, masked down to
		/// 7168, and log2 of that is about 12.81, which rounds to 13, giving 8192. compressedSize
		/// must not be zero.
		/// </summary>
		int CalcOutputBufferSize(long compressedSize, long uncompressedSize, long bufferSize)
		{
			double log2Factor = 1d / Math.Log(2d);
			long size = (long)Math.Pow(
				2d,
				Math.Round(Math.Log((double)(((1L + uncompressedSize / compressedSize) * (bufferSize + bufferSize / 2L + 12L + 255L)) & -256L)) * log2Factor));
			return (int)size;
		}

		/// <summary>
		/// Maps a compression level to a fixed header value. Levels share values in pairs, or as
		/// the group 0, 7, 8 and 9; any level outside 0 to 9 gives 0.
		/// </summary>
		int CalcZLibHeader(int lvl)
		{
			int lev = lvl;
			switch (lev)
			{
				case 0:
				case 7:
				case 8:
				case 9:
					return 55928;
				case 1:
				case 2:
					return 376;
				case 3:
				case 4:
					return 24184;
				case 5:
				case 6:
					return 40056;
				default:
					return 0;
			}
		}

	}
}
