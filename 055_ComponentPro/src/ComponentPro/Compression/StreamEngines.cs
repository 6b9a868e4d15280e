/*
 * Wraps each supported compression method behind the CompressionEngine block interface, so that a
 * caller can compress or decompress a stream one buffer at a time. CompressionEngineFactory picks
 * the engine from the CompressionMethod value. The Deflate, BZip2 and PPMd engines are each built
 * for one direction: InitializationMode.a allows Compress, InitializationMode.b allows the
 * Decompress overloads, and using the wrong mode throws a ZipException. Engines keep state between
 * calls, so blocks must be passed in stream order, with isLast set on the final one. Decompressed
 * data goes out through OnDecompressedBufferReadyEvent, and the ref-input Decompress overloads
 * also hand back, through input, the bytes that follow the end of the compressed stream.
 */
#nullable enable
using System;
using System.IO;
using ComponentPro.IO;
using ComponentPro.Compression;
using System.Text;
using System.Runtime.InteropServices;


namespace ComponentPro.Compression
{
    #region Utility classes

	internal class CompressionEngineFactory
	{
		/// <summary>
		/// Only the engines that take level, mode and rawInflate receive them, and any method
		/// outside the four listed throws ZipException with UnknownCompressionMethod.
		/// </summary>
		public static CompressionEngine Create( CompressionMethod method, byte level, InitializationMode mode, bool rawInflate, ProgressFileItem progressItem, bool option )
		{
			switch( method )
			{
				case CompressionMethod.None:
					return new MemoryBlockFileProvider( progressItem, option );
				case CompressionMethod.Deflate:
					return new DeflateEngine( mode, level, rawInflate, progressItem, option );
				case CompressionMethod.BZIP2:
					return new BZip2Engine( mode, level, progressItem, option );
				case CompressionMethod.PPMd:
					return new PpmdEngine( mode, level, progressItem, option );
				default:
					throw new ZipException( "Unknown compression method.", ZipExceptionStatus.UnknownCompressionMethod );
			}
		}
	}

    #endregion


    #region Deflate

    /// <summary>
    /// Deflate engine over a single ZLibEnvironment, which keeps deflate or inflate state across
    /// every call for the whole entry.
    /// </summary>
    internal class DeflateEngine : CompressionEngine
	{
		private bool initialized;
		private readonly InitializationMode mode;
		private readonly byte level;
		private readonly ZLibEnvironment stream = new ZLibEnvironment();

		/// <summary>
		/// Clearing the output pointers and counters first leaves the first Compress or Decompress
		/// call to supply the real buffers.
		/// </summary>
		public DeflateEngine(InitializationMode engineMode, byte compressionLevel, bool rawInflate, ProgressFileItem progressItem, bool option ) : base(progressItem, option)
        {			
			initialized=true;

			if(engineMode==InitializationMode.a)
			{
				stream.set_next_out(null);
				stream.set_avail_out(0);
				stream.set_total_out(0);
				try
				{
					// Deflate state is created when absent, rebuilt when its level differs and
					// otherwise only reset; if any of this throws, DeflateEnd releases the state
					// before the exception is rethrown.
					if(stream.get_dstate()==null) stream.DeflateInit(compressionLevel);
					else if(stream.get_dstate().get_level()!=compressionLevel)
					{						
						stream.DeflateEnd();
						stream.DeflateInit(compressionLevel);
					}
					else stream.get_dstate().DeflateReset(stream);
				}catch{ stream.DeflateEnd(); throw; }
				mode=InitializationMode.a;			
			}
			else
			{
				stream.set_next_out(null);
				stream.set_avail_out(0);
				stream.set_total_out(0);
				stream.InflateInit();
				mode=InitializationMode.b;
			}
			level=compressionLevel;			
			// This InflateInit(-15) call runs after the mode setup, whichever mode was chosen.
			if(rawInflate==true) stream.InflateInit(-15);
		}

		/// <summary>
		/// The caller must pass an output array at least as large as outputSize, because avail_out
		/// is set to that size without checking output.Length.
		/// </summary>
		public override bool Compress(uint totalLength,long length,bool isLast, byte[] input, ref long outputLength, ref byte[] output)
		{
			if(initialized==false || mode!=InitializationMode.a) throw new ZipException( "Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation );

			long startTotalOut=0;
			// Worst-case room: length plus a tenth plus 12, with 255 added before clearing the low
			// eight bits. For length 1000: 1000 + 100 + 12 + 255 = 1367, and 1367 & ~255 = 1280.
			int outputSize = ((int)length + (int)(length / 10) + 12 + 255) & ~255;
			stream.set_next_in(input);
			stream.set_avail_in((int)length);
			stream.set_next_out(output);
			stream.set_avail_out(outputSize);
			stream.set_next_in_index(0);
			stream.set_next_out_index(0);
            // total_out keeps counting across calls, so the bytes this call produced are its value
            // afterwards minus this snapshot.
            startTotalOut = stream.get_total_out();
			// A block that fills the whole buffer (totalLength) is handed over with FlushType.SyncFlush. A
			// shorter block, or the last one, finishes the stream with FlushType.Finish.
			if(length!=totalLength || isLast)
			{
				if (stream.Deflate(FlushType.Finish) < 0)
					return false;
			}
			else if (stream.Deflate(FlushType.SyncFlush) < 0)
				return false;

			// An outputLength of zero on entry marks the first block: its first two output bytes
			// are dropped by shifting the array left by two, and the count shrinks to match.
			// Decompress puts two header bytes back in front of the first block it sees.
			if(outputLength==0)
			{
				Array.Copy(output, 2, output, 0, output.Length-2);
				outputLength=stream.get_total_out()-startTotalOut-2;
			}
			else outputLength=stream.get_total_out()-startTotalOut;
			// On the last block at a nonzero level, the final four bytes are left out of the
			// reported length.
			if(isLast==true && level>0) outputLength-=4;
			return true;
		}


		/// <summary>
		/// Reports each filled output window through OnDecompressedBufferReadyEvent, and written
		/// totals the decompressed bytes. A length of zero or less returns false without touching
		/// the stream.
		/// </summary>
		public override bool Decompress(long position, int length, bool isLast, byte[] input, out long written)
		{
			if(initialized==false || mode!=InitializationMode.b) throw new ZipException( "Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation );

			written=0;
			if(length<=0) return false;
			stream.set_next_in(input);
			stream.set_avail_in(length);
			int bufferSize=1048576;
			byte[] outputBuffer=new byte[bufferSize];
			stream.set_next_out(outputBuffer);
			stream.set_avail_out(bufferSize);

			// A total_in of zero means nothing has been inflated yet, so the two bytes stripped by
			// Compress are rebuilt from GetZlibHeader(1) and placed in front. The input array
			// needs two spare bytes past length, since the data is shifted right by two in place.
			if(stream.get_total_in()==0)
			{
				Array.Copy(input, 0, input, 2, length);
				Array.Copy(BitConverter.GetBytes((ushort)GetZlibHeader(1)), 0, input, 0, 2);
				stream.set_avail_in(length+2);
			}

			try
			{
				stream.set_next_in_index(0);
				stream.set_next_out_index(0);
				while(true)
				{
					// A result of -5 ends the call as success without reporting that window; any
					// other negative result fails it.
					int err = stream.Inflate(FlushType.NoFlush);
					if(err<0 && err!=-5) return false;
					if(err==-5) return true;

					written+=stream.get_next_out().Length-stream.get_avail_out();
                    // The offset passed is position plus written after this window has been added.
                    // A true spanEx from the handler stops decoding with false.
                    OnDecompressedBufferReadyEvent(stream.get_next_out(), (long)((ulong)position + (ulong)written), (int)stream.get_next_out().Length - stream.get_avail_out(), out bool spanEx);
                    if (spanEx)
                        return false;
                    // The loop ends once all input is consumed and the window was not filled. A
                    // full window may leave more output pending, so the same 1 MiB buffer is
                    // reused from its start.
                    if(stream.get_avail_in()==0 && stream.get_avail_out()>0) break;					
					stream.set_next_out_index(0);
					stream.set_avail_out(stream.get_next_out().Length);
				}//while
			}catch{ stream.InflateEnd(); throw; }
			return true;
		}

		/// <summary>
		/// No header bytes are inserted here. On return, input is empty when all of it was
		/// consumed. When the inflater returns 1, input instead holds the bytes after the
		/// compressed stream, and endReached is true.
		/// </summary>
		public override bool Decompress(long position, int length, ref byte[] input, out long written, out bool endReached)
		{
			if(initialized==false || mode!=InitializationMode.b) throw new ZipException( "Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation );

			written=0;
			endReached=false;
			if(length<=0) return false;
			stream.set_next_in(input);
			stream.set_avail_in(length);
			int bufferSize=1048576;
			byte[] outputBuffer=new byte[bufferSize];
			stream.set_next_out(outputBuffer);
			stream.set_avail_out(bufferSize);
			try
			{
				stream.set_next_in_index(0);
				stream.set_next_out_index(0);
				while(true)
				{
					int err = stream.Inflate(FlushType.NoFlush);
					if(err<0 && err!=-5) return false;
					if(err==-5)
					{
						input = new byte[0];
						return true;
					}

					written+=stream.get_next_out().Length-stream.get_avail_out();
                    OnDecompressedBufferReadyEvent(stream.get_next_out(), (long)((ulong)position + (ulong)written), (int)stream.get_next_out().Length - stream.get_avail_out(), out bool spanEx);
                    if (spanEx)
                        return false;
                    if(stream.get_avail_in()==0 && stream.get_avail_out()>0)
					{
						input = new byte[0];
						break;
					}
					if(err==1)
					{
						// next_in_index is how far the inflater read, so the bytes from there to
						// length follow the stream. For example, length 500 with next_in_index 430
						// leaves 70 bytes.
						int remaining=length-stream.get_next_in_index();
                        byte[] bytes = new byte[remaining];
						Buffer.BlockCopy(input, stream.get_next_in_index(), bytes, 0,  remaining);
						input=bytes;
						endReached=true;
						break;
					}
					stream.set_next_out_index(0);
					stream.set_avail_out(stream.get_next_out().Length);
				}//while
			}catch{ stream.InflateEnd(); throw; }
			return true;
		}


		/// <summary>
		/// Only inflate state is released, and an engine in mode a does not call DeflateEnd here.
		/// Afterwards, every Compress or Decompress call throws because initialized is false.
		/// </summary>
		public override void Dispose()
		{
			if(mode==InitializationMode.b) stream.InflateEnd();
			initialized=false;
		}

		/// <summary>
		/// Multiplies 1 + unpacked/packed (integer division) by blockSize * 1.5 + 12 + 255 and
		/// clears the low eight bits. The result is then rounded to the nearest power of two
		/// through log base 2. For packed 100, unpacked 300 and blockSize 1000: 4 * 1767 = 7068,
		/// which masks to 6912 and rounds to 8192. A packed size of zero throws
		/// DivideByZeroException.
		/// </summary>
		private int CalculateBufferSize(long compressedSize,long uncompressedSize,long blockSize)
		{
			long packed=compressedSize;
			long unpacked=uncompressedSize;
			double inverseLog2=1/Math.Log(2);
			return (int)(long)Math.Pow(2, Math.Round(Math.Log((1+unpacked/packed)*(blockSize+blockSize/2+12+255) & ~255)*inverseLog2));
		}

		/// <summary>
		/// Maps a level to a fixed two-byte value, and levels outside 0 to 9 give 0. Decompress
		/// only ever asks for level 1.
		/// </summary>
		private int GetZlibHeader(int compressionLevel)
		{
            return compressionLevel switch
            {
                0 or 7 or 8 or 9 => 0xDA38,
                1 or 2 => 0x0178,
                3 or 4 => 0x5E78,
                5 or 6 => 0x9C78,
                _ => 0,
            };
        }
	}
    #endregion


    #region BZip2

    /// <summary>
    /// BZip2 engine built on MemoryStreams: compression writes into outputBuffer and drains it on
    /// each call, and decompression keeps compressed bytes in inputBuffer between calls.
    /// </summary>
    internal class BZip2Engine : CompressionEngine
	{
		private bool initialized = false;
		private byte level;
		private InitializationMode mode;
        private BZip2DecompressionStream? decompressor;
		private BZip2CompressionStream? compressor;
        private MemoryStream? outputBuffer;
        private MemoryStream? inputBuffer;
        /// <summary>
        /// 0x800 is 2048 bytes, the size of the shared copy buffer used by both CopyStream
        /// overloads.
        /// </summary>
        private const int BufferSize = 0x00000800;
		private byte[] buffer = new byte[BufferSize];

		public BZip2Engine(InitializationMode engineMode,byte compressionLevel, ProgressFileItem progressItem, bool option) : base(progressItem, option)
        {
            initialized = true;
            mode = engineMode;
            level = compressionLevel;
            if (engineMode == InitializationMode.a)
            {
                outputBuffer = new();
				// The two magic bytes go into the output here, ahead of anything BZip2CompressionStream writes. The
				// decompression paths skip them before handing data to BZip2DecompressionStream.
				outputBuffer.Write(Encoding.ASCII.GetBytes("BZ"), 0, 2);
				// For example, level 9 passes 900.
				compressor = new BZip2CompressionStream(outputBuffer, compressionLevel * 100);
            }
            else
                inputBuffer = new MemoryStream();
		}

		/// <summary>
		/// For a non-last block, outputBuffer is emptied after being copied, so each call returns
		/// only bytes not returned before. The first call's output also carries the two magic
		/// bytes. The last block closes the compressor, so the output it still holds is included.
		/// </summary>
		public override bool Compress(uint totalLength, long length, bool isLast, byte[] input, ref long outputLength, ref byte[] output)
        {
            if (initialized == false || mode != InitializationMode.a)
                throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

            MemoryStream ms = new MemoryStream(input, 0, (int)length);
			CopyStream(ms, compressor);
			if( isLast == true)
			{
				compressor.Close();
				output=outputBuffer.ToArray();
                outputLength = output.Length;
			}
			else
			{
				output=outputBuffer.ToArray();
				outputBuffer.SetLength(0);
                outputLength = output.Length;
			}
			return true;
		}


		public override bool Decompress(long position, int length, bool isLast, byte[] input, out long written)
        {
			written=0;
			if(initialized==false || mode!=InitializationMode.b)  throw new ZipException( "Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation );
            // The first block starts with the two magic bytes, so they are skipped before the
            // decompressor is built over inputBuffer.
            if (decompressor == null)
            {
                inputBuffer.Write(input, 2, length - 2);
                inputBuffer.Seek(0,SeekOrigin.Begin);
                decompressor = new BZip2DecompressionStream(inputBuffer);
            }
            else
            {
                // On later blocks, the bytes past inputBuffer's position move to its front, the
                // new block is appended and the stream is rewound, so compressed data carries over
                // between calls.
                byte[] remainder = new byte[inputBuffer.Length - inputBuffer.Position];
                inputBuffer.Read(remainder, 0, (int)(inputBuffer.Length - inputBuffer.Position));
                inputBuffer.Seek(0,SeekOrigin.Begin);
                inputBuffer.SetLength(0);
                inputBuffer.Write(remainder, 0, remainder.Length);
				inputBuffer.Write(input, 0, length);
                inputBuffer.Seek(0,SeekOrigin.Begin);
            }

			byte[] data;
            // Non-last blocks ask for up to decompressor.Length bytes in a single Read, while the
            // last block copies until Read returns zero.
            if (isLast == false)
            {
                MemoryStream ms = new MemoryStream();
				CopyStream(decompressor, ms, (int)decompressor.Length);
                data = ms.ToArray();
                written = data.Length;
			}
			else
			{
                MemoryStream ms = new MemoryStream();
				CopyStream(decompressor, ms);
				data=ms.ToArray();
                written = data.Length;
			}
			OnDecompressedBufferReadyEvent(data, position, data.Length, out bool spanEx);
			return true;
		}

		/// <summary>
		/// consumed starts with the two skipped magic bytes and then adds decompressor.Position, so
		/// the tail after the stream end can be cut from input.
		/// </summary>
		public override bool Decompress(long position, int length, ref byte[] input, out long written, out bool endReached)
        {
			long consumed=0;
			written=0;
			if(initialized==false || mode!=InitializationMode.b)  throw new ZipException( "Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation );
			if(decompressor==null)
			{
				inputBuffer.Write(input, 2, length-2);
				inputBuffer.Seek(0,SeekOrigin.Begin);
                decompressor = new BZip2DecompressionStream(inputBuffer);
                consumed += 2;
            }
			else
			{
                // inputBuffer is replaced here rather than appended to, so the caller must pass
                // back the unread bytes this method returned in input last time.
                inputBuffer.SetLength(0);
                inputBuffer.Write(input, 0, length);
                inputBuffer.Seek(0,SeekOrigin.Begin);
			}

            MemoryStream ms = new MemoryStream();
			long readCount = CopyStream(decompressor, ms, (int)decompressor.Length);
			consumed+=decompressor.Position;
			
			byte[] data=ms.ToArray();
			written=readCount;
			OnDecompressedBufferReadyEvent(data, position, (int)readCount, out bool spanEx);
			endReached = decompressor.get_IsStreamEndReached();
			// For example, 1000 bytes of input with 902 consumed return 98 bytes. Without the end,
			// input becomes the unread rest of inputBuffer, which the next call expects at the
			// front of its input.
			if(endReached==true)
			{
				long remaining = input.Length - consumed;
                byte[] bytes = new byte[remaining];
				Buffer.BlockCopy( input, (int)consumed, bytes, 0, (int)remaining);
				input = bytes;
			}
            else
            {
                byte[] bytes = new byte[inputBuffer.Length - inputBuffer.Position];
                inputBuffer.Read(bytes, 0, (int)(inputBuffer.Length - inputBuffer.Position));
                input = bytes;
            }
			return true;
		}


		/// <summary>
		/// Clearing decompressor makes a later Decompress skip header bytes again as if starting
		/// over; the compressor and buffers are not closed here.
		/// </summary>
		public override void Dispose()
		{
			initialized=false;
			decompressor = null;
		}

		/// <summary>
		/// Copies until Read returns zero through the shared buffer, and returns the number of
		/// bytes moved.
		/// </summary>
		private int CopyStream(Stream source, Stream destination)
        {
			int readCount;
			int total=0;
			while((readCount = source.Read(buffer, 0, BufferSize)) > 0)
			{
				total+=readCount;
				destination.Write(buffer, 0, readCount);
            }
			return total;
		}

		/// <summary>
		/// Makes a single Read of at most count bytes, so it may move fewer. A count above 2048
		/// gets its own array instead of the shared buffer.
		/// </summary>
		private int CopyStream(Stream source, Stream destination, int count)
        {
            byte[] bytes;
            if (count > BufferSize)
                bytes = new byte[count];
            else
                bytes = buffer;
			int total = source.Read(bytes, 0, count);
			destination.Write(bytes, 0, total);
            return total;
        }
    }

    #endregion



    #region PPM

    /// <summary>
    /// PPMd engine that works through PpmdCoder and PpmdMemory and keeps compressed input in
    /// inputBuffer between calls.
    /// </summary>
    internal class PpmdEngine : CompressionEngine
	{
		private bool initialized = false;
		private byte level;
		private InitializationMode mode;
		private int memorySize;
		private int modelOrder;
		private PpmdRestorationMethod restorationMethod;
		private MemoryStream? inputBuffer;

		public PpmdEngine(InitializationMode engineMode,byte compressionLevel, ProgressFileItem progressItem, bool option ) : base(progressItem, option)
        {
            initialized = true;
            mode = engineMode;
            level = compressionLevel;
            // Fixed settings for compression; the decompression paths replace them with the values
            // read from the stream header.
            modelOrder = 8;
            memorySize = 50;
            restorationMethod = PpmdRestorationMethod.Restart;
            if (engineMode == InitializationMode.a)
                PpmdMemory.Allocate(memorySize);
		}

		public override bool Compress(uint totalLength, long length, bool isLast, byte[] input, ref long outputLength, ref byte[] output)
        {
            if (initialized == false || mode != InitializationMode.a)
                throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

            MemoryStream ms = new MemoryStream();
			// A null inputBuffer marks the first block, which writes the parameter header and
			// starts the encoder.
			if(inputBuffer==null)
			{
				// Model order minus one fills the low four bits, memory size minus one fills bits
				// 4 to 11, and the restoration method sits from bit 12 up. With order 8 and size
				// 50, the low twelve bits are 7 | (49 << 4) = 791.
				ushort header = (ushort)( (ushort)(modelOrder-1) | (ushort)( (memorySize-1) << 4 ) | (ushort)((ushort)restorationMethod << 12));
				ms.Write(BitConverter.GetBytes(header),0,2);
                PpmdCoder.StartEncoding(restorationMethod, modelOrder);
				inputBuffer = new MemoryStream();
			}
			// inputBuffer is emptied and refilled with this block alone on each call.
			inputBuffer.SetLength(0);
			inputBuffer.Write(input,0,(int)length);
			inputBuffer.Seek(0,SeekOrigin.Begin);
			PpmdCoder.Encode(ms, inputBuffer, isLast);			
			// Only the last block gets the closing PpmdCoder.EndEncoding call, followed by
			// PpmdMemory.Free.
			if(isLast==true)
			{
				PpmdCoder.EndEncoding(ms);
				PpmdMemory.Free();
			}
			output=ms.ToArray();
            outputLength = ms.Length;
			return true;
		}


		public override bool Decompress(long position, int length, bool isLast, byte[] input, out long written)
        {
			written=0;
			if(initialized==false || mode!=InitializationMode.b)  throw new ZipException( "Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation );

			// On the first block, the header fields are rebuilt, the decoder is started and memory
			// is allocated with the stored size. The reader leaves inputBuffer just past the two
			// header bytes, where Decode continues.
			if(inputBuffer==null)
			{
				inputBuffer = new MemoryStream();
                inputBuffer.Write(input, 0, length);
				inputBuffer.Seek(0,SeekOrigin.Begin);
				BinaryReader br = new BinaryReader(inputBuffer);
				ushort header = br.ReadUInt16(); 
				restorationMethod = (PpmdRestorationMethod)( (ushort)(header >> 12));
				// Casting after << 4 drops the method bits, and >> 8 keeps bits 4 to 11, so a
				// stored 49 gives 50. The << 12 and >> 12 pair keeps the low four bits, so a
				// stored 7 gives order 8.
				memorySize = ((((ushort)(header << 4)) >> 8) + 1);
				modelOrder = ((((ushort)(header << 12)) >> 12) + 1);
				PpmdCoder.StartDecoding(modelOrder, restorationMethod);
				PpmdMemory.Allocate(memorySize);
			}
			else
			{
                byte[] remainder = new byte[inputBuffer.Length - inputBuffer.Position];
                inputBuffer.Read(remainder, 0, (int)(inputBuffer.Length - inputBuffer.Position));
				inputBuffer.Seek(0,SeekOrigin.Begin);
				inputBuffer.SetLength(0);
				inputBuffer.Write(remainder, 0, remainder.Length);
				inputBuffer.Write(input, 0, length);
				inputBuffer.Seek(0,SeekOrigin.Begin);
			}
			MemoryStream ms = new MemoryStream();
			PpmdCoder.Decode(ms, inputBuffer, isLast);
            byte[] data = ms.ToArray();
            written = data.Length;
            OnDecompressedBufferReadyEvent(data, position, data.Length, out bool spanEx);
            // Memory is freed after the last block, with no end-of-data check here.
            if (isLast == true)
                PpmdMemory.Free();
			return true;
		}

		public override bool Decompress(long position, int length, ref byte[] input, out long written, out bool endReached)
        {
            written = 0;
            if (initialized == false || mode != InitializationMode.b)
                throw new ZipException("Compression engine is not initialized.", ZipExceptionStatus.InvalidOperation);

			if(inputBuffer==null)
			{
				inputBuffer = new MemoryStream();
                inputBuffer.Write(input, 0, length);
				inputBuffer.Seek(0,SeekOrigin.Begin);
				BinaryReader br = new BinaryReader(inputBuffer);
				ushort header = br.ReadUInt16(); 
				restorationMethod = (PpmdRestorationMethod)( (ushort)(header >> 12));
				memorySize = ((((ushort)(header << 4)) >> 8) + 1);
				modelOrder = ((((ushort)(header << 12)) >> 12) + 1);
				PpmdCoder.StartDecoding(modelOrder, restorationMethod);
				PpmdMemory.Allocate(memorySize);
			}
			else
			{
                byte[] remainder = new byte[inputBuffer.Length - inputBuffer.Position];
                inputBuffer.Read(remainder, 0, (int)(inputBuffer.Length - inputBuffer.Position));
                inputBuffer.Seek(0,SeekOrigin.Begin);
				inputBuffer.SetLength(0);
				inputBuffer.Write(remainder, 0, remainder.Length);
				inputBuffer.Write(input, 0, length);
                inputBuffer.Seek(0,SeekOrigin.Begin);
			}
			MemoryStream ms = new MemoryStream();
			// The end is found through PpmdCoder.get_EntryPoint() rather than a last-block flag, so
			// false is always passed here.
			PpmdCoder.Decode(ms, inputBuffer, false);
			byte[] data=ms.ToArray();
            written = data.Length;
            OnDecompressedBufferReadyEvent(data, position, data.Length, out bool spanEx);
            // An entry point of zero marks the end of the compressed data. Memory is freed, and
            // the bytes after the decoder's read position in inputBuffer go back to the caller in
            // input.
            endReached = PpmdCoder.get_EntryPoint() == 0;
            if (endReached == true)
			{
				PpmdMemory.Free();
				int remaining = (int)inputBuffer.Length-(int)inputBuffer.Position;
                byte[] bytes = new byte[remaining];
				Buffer.BlockCopy( inputBuffer.GetBuffer(), (int)inputBuffer.Position, bytes, 0, remaining);
                input = bytes;
			}
            else input = new byte[0];
			return true;
		}

		/// <summary>
		/// Clearing inputBuffer makes the next call treat its block as the first one again, and
		/// PpmdMemory is not freed here.
		/// </summary>
		public override void Dispose()
		{
			initialized=false;
			inputBuffer = null;
		}
	}

    #endregion
}
