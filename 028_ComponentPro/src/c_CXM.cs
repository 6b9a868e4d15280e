/// <summary>
/// Converts between 32-bit words and bytes in big-endian order, with the most significant byte
/// first.
/// </summary>
internal static class c_CXM
{
	/// <summary>
	/// Writes count words as 4*count bytes from index 0, so bytes needs that room; e.g. 0x01020304
	/// becomes 01 02 03 04.
	/// </summary>
	internal static void c_DXM(byte[] bytes, uint[] words, int count)
	{
		int i = 0;
		int num = 0;
		while (i < count)
		{
			bytes[num] = (byte)((words[i] >> 24) & 0xFF);
			bytes[num + 1] = (byte)((words[i] >> 16) & 0xFF);
			bytes[num + 2] = (byte)((words[i] >> 8) & 0xFF);
			bytes[num + 3] = (byte)((words[i] >> 0) & 0xFF);
			i++;
			num += 4;
		}
	}

	/// <summary>
	/// Reverse of c_DXM on raw pointers: each group of four bytes is packed into one word.
	/// </summary>
	internal unsafe static void c_FXM(uint* words, int count, byte* bytes)
	{
		int i = 0;
		int num = 0;
		while (i < count)
		{
			words[i] = ((uint)bytes[num] << 24) | ((uint)bytes[num + 1] << 16) | ((uint)bytes[num + 2] << 8) | bytes[num + 3];
			i++;
			num += 4;
		}
	}
}
