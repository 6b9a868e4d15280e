/*
 * Reads and writes 32- and 64-bit integers on streams, storing the least significant byte first.
 * Every call goes through one 8-byte buffer per instance, and each call overwrites it.
 */
using System;
using System.IO;

namespace ComponentPro.Encryption.IO
{
	/// <summary>
	/// Helper class for endian-independent basic binary I/O.
	/// </summary>
	class BigEndianBinaryReadWriter
	{
		/// <summary>
		/// Scratch space reused by every read and write on this instance.
		/// </summary>
		private readonly byte[] bytes;

		/// <summary>
		/// Constructs an instance of <see cref="BigEndianBinaryReadWriter"/>.
		/// </summary>
		public BigEndianBinaryReadWriter () {
			bytes = new byte[8];
		}

		/// <summary>
		/// Read a 32-bit integer.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <returns>The number read from the stream.</returns>
		/// <exception cref="InvalidOperationException">If number of bytes read from the <paramref name="stream"/> is too few.</exception>
		internal int ReadInt32 ( Stream stream ) {
			// Any short read, including reaching the end of the stream, throws
			// InvalidOperationException.
			if ( stream.Read ( bytes, 0, 4 ) != 4 ) {
				throw new InvalidOperationException ( "The header is corrupt." );
			}

			int iNumberRead = 0;
			// The first byte read becomes the least significant. Example: bytes 01 02 03 04
			// produce 0x04030201.
			for ( int i = 0; i < 4; i++ ) {
				iNumberRead <<= 8;
				iNumberRead = iNumberRead + bytes[3 - i];
			}

			return iNumberRead;
		}

		/// <summary>
		/// Read a 64-bit integer.
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <returns>The number read from the stream.</returns>
		/// <exception cref="InvalidOperationException">If number of bytes read from the <paramref name="stream"/> is too few.</exception>
		internal long ReadInt64 ( Stream stream ) {
			// A single Read must return all 8 bytes; otherwise InvalidOperationException is
			// thrown.
			if ( stream.Read ( bytes, 0, 8 ) != 8 ) {
				throw new InvalidOperationException ( "The header is corrupt." );
			}

			long lNumberRead = 0;
			// The byte at index 7 ends up in the top 8 bits, so a value written from a negative
			// long comes back negative.
			for ( int i = 0; i < 8; i++ ) {
				lNumberRead <<= 8;
				lNumberRead = lNumberRead + bytes[7 - i];
			}

			return lNumberRead;
		}

		/// <summary>
		/// Write a 32-bit integer.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		/// <param name="number">The number to write.</param>
		internal void WriteInt32 ( Stream stream, int number ) {
			// The low byte goes first, matching ReadInt32.
			bytes[0] = (byte)number;
			bytes[1] = (byte)(number >> 8);
			bytes[2] = (byte)(number >> 16);
			bytes[3] = (byte)(number >> 24);

			stream.Write ( bytes, 0, 4 );
		}

		/// <summary>
		/// Write a 64-bit integer.
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		/// <param name="number">The number to write.</param>
		internal void WriteInt64 ( Stream stream, long number ) {
			// Example: 0x0102030405060708 is written as 08 07 06 05 04 03 02 01, matching
			// ReadInt64.
			bytes[0] = (byte)number;
			bytes[1] = (byte)(number >> 8);
			bytes[2] = (byte)(number >> 16);
			bytes[3] = (byte)(number >> 24);
			bytes[4] = (byte)(number >> 32);
			bytes[5] = (byte)(number >> 40);
			bytes[6] = (byte)(number >> 48);
			bytes[7] = (byte)(number >> 56);

			stream.Write ( bytes, 0, 8 );
		}
	}
}
