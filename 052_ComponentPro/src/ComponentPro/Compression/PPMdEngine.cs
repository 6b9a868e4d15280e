/*
 * Encodes and decodes PPMd data chunk by chunk through calls on PPMdCodec and ModelPPM rather than
 * through fields of this engine. Compress writes a two-byte header packing memory size, order and
 * variant in front of the first chunk's data. Decompression reads that header back from the first
 * chunk to configure the decoder. Input the decoder has not read is kept in sourceStream and
 * placed before the next chunk. The model is released after the last compressed chunk, or once
 * decoding reports that it is done.
 */
using System;
using System.IO;
using System.Text;

using ComponentPro.IO;

namespace ComponentPro.Compression
{

	/// <summary>
	/// Handles compression of data using PPMd.
	/// </summary>
	internal class PPMdEngine : CompressionEngine
	{
		bool initialized;

		readonly byte compressionLevel;
		readonly InitializationMode initializationMode;

		int maxOrder;
		int memorySize;

		PPMdVariant variant;
		
		MemoryStream sourceStream;

		/// <summary>
		/// Initializes a new instance of the <see cref="PPMdEngine"/> class.
		/// </summary>
		/// <param name="compressionLevel">The level of compression.</param>
		public PPMdEngine(
			InitializationMode initMode,
			byte compressionLevel,
			ProgressFileItem fileItem,
			bool fileProgressReporting)
			: base(fileItem, fileProgressReporting)
		{
			this.initialized = true;
			this.compressionLevel = compressionLevel;
			this.initializationMode = initMode;
			// These are the compression settings; decompression overwrites them from the stream
			// header.
			this.memorySize = 8;
			this.maxOrder = 2;
			this.variant = PPMdVariant.D;

			if (initMode == InitializationMode.Compress)
			{
				ModelPPM.Initialize(this.maxOrder);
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

			MemoryStream encodedStream = new MemoryStream();
			// A null sourceStream marks the first call, which writes the header and initialises
			// the encoder.
			if (this.sourceStream == null)
			{
				// The low 4 bits hold memorySize - 1, bits 4 to 11 hold maxOrder - 1, and bits 12
				// to 15 hold the variant. With memorySize 8 and maxOrder 2, the low byte is 7 | (1
				// << 4) = 0x17.
				ushort modelParams = (ushort)((this.memorySize - 1) | (((this.maxOrder - 1) << 4)) | (ushort)this.variant << 12);
				encodedStream.Write(BitConverter.GetBytes(modelParams), 0, 2);

				PPMdCodec.InitEncoder(this.variant, this.memorySize);
				this.sourceStream = new MemoryStream();
			}

			// Each call replaces the stream's contents with just this chunk, so compress input
			// never carries over between calls.
			this.sourceStream.SetLength(0);
			this.sourceStream.Write(sourceBuffer, 0, (int)sourceSizeInBytes);
			this.sourceStream.Seek(0, SeekOrigin.Begin);

			PPMdCodec.Encode(encodedStream, this.sourceStream, lastBuffer);
			// On the last chunk, the encoder is flushed into this call's output and the model is
			// released.
			if (lastBuffer)
			{
				PPMdCodec.FlushEncoder(encodedStream);
				ModelPPM.Release();
			}

			destinationBuffer = encodedStream.ToArray();
			destinationSizeInBytes = encodedStream.Length;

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

			if (this.sourceStream == null)
			{
				// On the first chunk, BinaryReader reads the header and moves the stream past it,
				// so decoding starts at the data.
				this.sourceStream = new MemoryStream();
				this.sourceStream.Write(sourceBuffer, 0, sourceSizeInBytes);
				this.sourceStream.Seek(0, SeekOrigin.Begin);

				BinaryReader reader = new BinaryReader(this.sourceStream);
				ushort modelParams = reader.ReadUInt16();

				this.variant = (PPMdVariant)(modelParams >> 12);
				// These lines reverse the packing. Shifting left 4 and truncating to ushort drops
				// the variant bits, then shifting right 8 leaves the order bits. For low bits
				// 0x017: 0x0170 >> 8 = 1, so maxOrder is 2, and the low nibble 7 gives memorySize
				// 8.
				this.maxOrder = ((ushort)(modelParams << 4) >> 8) + 1;
				this.memorySize = ((ushort)(modelParams << 12) >> 12) + 1;

				PPMdCodec.InitDecoder(this.memorySize, this.variant);
				ModelPPM.Initialize(this.maxOrder);
			}
			else
			{
				// On later chunks, the bytes the decoder has not read yet are moved to the start
				// and the new chunk is appended, so input split across calls reaches the decoder
				// in one piece.
				byte[] b = new byte[this.sourceStream.Length - this.sourceStream.Position];
				this.sourceStream.Read(b, 0, (int)(this.sourceStream.Length - this.sourceStream.Position));

				this.sourceStream.Seek(0, SeekOrigin.Begin);
				this.sourceStream.SetLength(0);
				this.sourceStream.Write(b, 0, b.Length);

				this.sourceStream.Write(sourceBuffer, 0, sourceSizeInBytes);
				this.sourceStream.Seek(0, SeekOrigin.Begin);
			}

			MemoryStream byteOut = new MemoryStream();
			PPMdCodec.Decode(byteOut, this.sourceStream, useFixedDestinationSize);

			byte[] uncompressedBlockData = byteOut.ToArray();
			destinationSizeInBytes = uncompressedBlockData.Length;

			bool abort;
			this.OnDecompressedBufferReadyEvent(
				uncompressedBlockData, 
				position,
				uncompressedBlockData.Length, 
				out abort);

			// When useFixedDestinationSize is true, it is also passed to Decode and the model is
			// released after this call.
			if (useFixedDestinationSize)
				ModelPPM.Release();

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

			if (!this.initialized || this.initializationMode != InitializationMode.Decompress)
				throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			if (this.sourceStream == null)
			{
				this.sourceStream = new MemoryStream();
				this.sourceStream.Write(sourceBuffer, 0, sourceSizeInBytes);
				this.sourceStream.Seek(0, SeekOrigin.Begin);

				BinaryReader reader = new BinaryReader(this.sourceStream);
				ushort modelParams = reader.ReadUInt16();

				this.variant = (PPMdVariant)(modelParams >> 12);
				this.maxOrder = ((ushort)(modelParams << 4) >> 8) + 1;
				this.memorySize = ((ushort)(modelParams << 12) >> 12) + 1;

				PPMdCodec.InitDecoder(this.memorySize, this.variant);
				ModelPPM.Initialize(this.maxOrder);
			}
			else
			{
				byte[] b = new byte[this.sourceStream.Length - this.sourceStream.Position];
				this.sourceStream.Read(b, 0, (int)(this.sourceStream.Length - this.sourceStream.Position));

				this.sourceStream.Seek(0, SeekOrigin.Begin);
				this.sourceStream.SetLength(0);
				this.sourceStream.Write(b, 0, b.Length);

				this.sourceStream.Write(sourceBuffer, 0, sourceSizeInBytes);
				this.sourceStream.Seek(0, SeekOrigin.Begin);
			}

			MemoryStream byteOut = new MemoryStream();
			// This form always decodes with false and uses PendingBytes instead to decide whether
			// the stream is done.
			PPMdCodec.Decode(byteOut, this.sourceStream, false);

			byte[] uncompressedBlockData = byteOut.ToArray();
			destinationSizeInBytes = uncompressedBlockData.Length;
			
			bool abort;
			this.OnDecompressedBufferReadyEvent(
				uncompressedBlockData, 
				position,
				uncompressedBlockData.Length, 
				out abort);
			
			outputBufferSizeModified = PPMdCodec.PendingBytes == 0;
			if (outputBufferSizeModified)
			{
				// This stream is all decompressed
				ModelPPM.Release();

				// The offset comes from sourceStream, which may also hold bytes carried over from
				// earlier chunks, so the leftover input is copied from sourceStream's own buffer.
				int newSize = (int)this.sourceStream.Length - (int)this.sourceStream.Position;
				byte[] outBuffer = new byte[newSize];
				Buffer.BlockCopy(this.sourceStream.GetBuffer(), (int)this.sourceStream.Position, outBuffer, 0, newSize);
				sourceBuffer = outBuffer;
				
			}
			else
			{
				// All unread input stays in sourceStream for the next call, so the caller gets an
				// empty buffer back.
				sourceBuffer = new byte[0];
			}

			return true;
		}
		
		/// <summary>
		/// Call when the decompression is done, to clean up all allocated resources.
		/// </summary>
		public override void Dispose()
		{
			// After this, every Compress or Decompress call throws because initialized is false.
			this.initialized = false;
			this.sourceStream = null;
		}
	}

}
