/// <summary>
/// Converts between 32-bit unsigned words and bytes in big-endian order, most significant byte
/// first; ToBytes writes count words as 4·count bytes, and ToUInt32s reads 4·count bytes through
/// raw pointers into count words.
/// </summary>
internal static class BigEndian {
	internal static void ToBytes(byte[] output, uint[] values, int count) {
		for (int i = 0, j = 0; i < count; i++, j += 4) {
			output[j + 0] = (byte)((values[i] >> 24) & 0xff);
			output[j + 1] = (byte)((values[i] >> 16) & 0xff);
			output[j + 2] = (byte)((values[i] >>  8) & 0xff);
			output[j + 3] = (byte)((values[i] >>  0) & 0xff);
		}
	}

	internal static unsafe void ToUInt32s(uint* values, int count, byte* input) {
		for (int i = 0, j = 0; i < count; i++, j += 4) {
			values[i] = (uint)((input[j + 0] << 24) |
				(input[j + 1] << 16) | (input[j + 2] <<  8) | (input[j + 3] <<  0));
		}
	}
}
