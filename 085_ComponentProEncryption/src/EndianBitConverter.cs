/*
 * Reads and writes 32- and 64-bit integers in little-endian byte order through one 8-byte buffer
 * that every call reuses.
 */
using System;

namespace ComponentPro.Encryption
{
	using System.Security.Cryptography;
	using System.IO;

	sealed class EndianBitConverter
	{
		const int intSize = 4;
		const int longSize = 8;

		byte[] buffer = new byte[longSize];

		public int ReadInt32(Stream stream)
		{
			// A short read means the stream ended early, and it is reported as a corrupt header
			// instead of returning a partial value.
			if (StreamHelper.ReadStream(stream, buffer, 0, intSize) != intSize)
				throw new InvalidOperationException
					("The header is corrupt.");

			int i = 0;
			// Walks from the last byte to the first so that buffer[0] ends up least significant;
			// bytes 01 00 00 00 give 1.
			for (int x = 0; x < intSize; x++)
				i = (i << 8) + buffer[intSize - 1 - x];
			return i;
		}

		public long ReadLong64(Stream stream)
		{
			if (StreamHelper.ReadStream(stream, buffer, 0, longSize)
				!= longSize)
				throw new InvalidOperationException
					("The header is corrupt.");

			long l = 0;
			for (int x = 0; x < longSize; x++)
				l = (l << 8) + buffer[longSize - 1 - x];
			return l;
		}

		public void Write(Stream stream, int i)
		{
			buffer[0] = (byte)(i);
			buffer[1] = (byte)(i >> 8);
			buffer[2] = (byte)(i >> 16);
			buffer[3] = (byte)(i >> 24);
			stream.Write(buffer, 0, intSize);
		}

		public void Write(Stream stream, long l)
		{
			buffer[0] = (byte)(l);
			buffer[1] = (byte)(l >> 8);
			buffer[2] = (byte)(l >> 16);
			buffer[3] = (byte)(l >> 24);
			buffer[4] = (byte)(l >> 32);
			buffer[5] = (byte)(l >> 40);
			buffer[6] = (byte)(l >> 48);
			buffer[7] = (byte)(l >> 56);
			stream.Write(buffer, 0, longSize);
		}
	}
}
