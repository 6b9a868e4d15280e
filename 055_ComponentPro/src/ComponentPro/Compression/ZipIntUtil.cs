namespace ComponentPro.Compression
{
	/// <summary>
	/// CRC-32 and compression-level helpers shared by the archivers and the entry ciphers.
	/// </summary>
	internal static class ZipIntUtil
	{
		private static readonly uint[] CrcTable = CreateCrcTable();

		private static uint[] CreateCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		/// <summary>Runs count bytes of buffer through the CRC-32 register; the caller starts it at all ones and inverts it at the end.</summary>
		public static void ComputeCrc32(byte[] buffer, uint count, ref uint crc)
		{
			uint c = crc;
			for (uint i = 0; i < count; i++)
				c = CrcTable[(c ^ buffer[i]) & 0xFF] ^ (c >> 8);
			crc = c;
		}

		/// <summary>Runs one byte through the CRC-32 register (the PKZip classic key schedule).</summary>
		public static uint UpdateCrc32(byte value, uint crc)
		{
			return CrcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
		}

		public static byte GetHighByte(ushort value)
		{
			return (byte)(value >> 8);
		}

		public static ushort GetHighWord(uint value)
		{
			return (ushort)(value >> 16);
		}

		/// <summary>The compression mode (the deflate level, 0 to 9) stored in items for a compression level.</summary>
		public static byte CalculateCompressionLevel(CompressionLevel level)
		{
			switch (level)
			{
				case CompressionLevel.None:
					return 0;
				case CompressionLevel.Low:
					return 1;
				case CompressionLevel.Medium:
					return 6;
				default:
					return 9;
			}
		}

		/// <summary>The compression level a compression mode (0 to 9) belongs to.</summary>
		public static CompressionLevel CompressionLevelFromCompressionMode(byte mode)
		{
			if (mode == 0)
				return CompressionLevel.None;
			if (mode <= 3)
				return CompressionLevel.Low;
			if (mode <= 6)
				return CompressionLevel.Medium;
			return CompressionLevel.High;
		}

		/// <summary>The size of the blocks an item is compressed in, for its compression mode.</summary>
		public static long GetBufferSize(byte mode)
		{
			return mode > 6 ? ZipDefinitions.ZIP_WINDOW : ZipDefinitions.ZIP_BASIC_WINDOW;
		}
	}
}
