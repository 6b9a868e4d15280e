/// <summary>
/// Handles low-level reading and writing of the fixed-size numbers and length-prefixed strings that
/// property values are built from, in BitConverter's byte order. The number readers take a caller's
/// scratch buffer, which must hold the value's size, and throw when a single Read returns fewer
/// bytes. Most writers return the number of bytes they added, so callers can add up sizes and pad
/// to four bytes.
/// </summary>
internal static class PropertyStreamHelper {
	public const int IntSize = 4;

	private const int ShortSize = 2;
	private const int DoubleSize = 8;
    #region Conversion

    public static short c_UKE(System.IO.Stream stream, byte[] buffer) {
		if (stream.Read(buffer, 0, ShortSize) != ShortSize)
			throw new System.Exception("Invalid Data");
		return (System.BitConverter.ToInt16(buffer, 0));
	}

	public static int c_SKE(System.IO.Stream stream, byte[] buffer) {
		// Read is called once, so a stream that hands back fewer than four bytes in one call also
		// fails here.
		if (stream.Read(buffer, 0, IntSize) != IntSize)
			throw new System.Exception("Invalid data");
		return (System.BitConverter.ToInt32(buffer, 0));
	}

	public static double ReadDouble (System.IO.Stream stream, byte[] buffer) {
		if (stream.Read(buffer, 0, DoubleSize) != DoubleSize)
			throw new System.Exception("Invalid data");
		return (System.BitConverter.ToDouble(buffer, 0));
	}

	public static int c_TKE (System.IO.Stream stream, short value) {
		byte[] bytes = System.BitConverter.GetBytes (value);
		stream.Write (bytes, 0, ShortSize);
		return (ShortSize);
	}

	public static int c_KRC (System.IO.Stream stream, int value) {
		byte[] bytes = System.BitConverter.GetBytes (value);
		stream.Write (bytes, 0, IntSize);
		return (IntSize);
	}

	public static int WriteDouble (System.IO.Stream stream, double value) {
		byte[] bytes = System.BitConverter.GetBytes (value);
		stream.Write (bytes, 0, DoubleSize);
		return (DoubleSize);
	}

	public static string ReadAnsiString(System.IO.Stream stream, int length) {
		byte[] buffer = new byte[4];
		int byteCount = c_SKE(stream, buffer);
		// The byte count is checked against the bytes remaining before the array is allocated.
		if (byteCount < 0 || byteCount > stream.Length - stream.Position) throw (new System.IO.IOException());
		byte[] data = new byte[byteCount];
		if (stream.Read(data, 0, byteCount) != byteCount) throw (new System.IO.IOException());

		// When the data contains a NUL, the text stops there, and that index replaces the length
		// argument.
		for (int i = 0; i < byteCount; i++) {
			if (data[i] == 0) {
				length = i;
				break;
			}
		}

		System.Text.Encoding encoding = System.Text.Encoding.Default;
		string value = encoding.GetString (data, 0, length);
		return (TrimNul (value));
	}

	public static string ReadUnicodeString(System.IO.Stream stream, int length) {
		byte[] buffer = new byte[4];
		int charCount = c_SKE(stream, buffer);
		// The prefix counts UTF-16 characters, two bytes each.
		if (charCount < 0 || charCount > (stream.Length - stream.Position) / 2) throw (new System.IO.IOException());
		int byteCount = charCount * 2;
		byte[] data = new byte[byteCount];
		if (stream.Read(data, 0, byteCount) != byteCount) throw(new System.IO.IOException());

		System.Text.Encoding encoding = System.Text.Encoding.Unicode;
		string value = encoding.GetString(data, 0, byteCount);
		value = TrimNul (value);

		// Padding after the characters is skipped up to a four-byte boundary: 3 characters give 6
		// bytes, so 2 more are skipped.
		int remainder = byteCount % 4;
		if (remainder != 0) {
			stream.Position += (4 - remainder);
		}
		return (value);
	}

	public static int WriteAnsiString(System.IO.Stream stream, string value, bool pad) {
		System.Text.Encoding encoding = System.Text.Encoding.Default; 
		return (c_QKW(stream, value, encoding, pad));
	}

	public static int WriteUnicodeString (System.IO.Stream stream, string value) {
		return (c_QKW (stream, value, System.Text.Encoding.Unicode, true));
	}

	/// <summary>
	/// Always writes a NUL terminator; empty and null both become a single NUL. The prefix is the
	/// character count for UTF-16 and the byte count for other encodings.
	/// </summary>
	public static int c_QKW (System.IO.Stream stream, string value, System.Text.Encoding encoding, bool pad) {
		if (System.String.IsNullOrEmpty (value)) {
			value = "\0";
		} else {
			if (value[value.Length - 1] != 0) // End NUL
				value += "\0";
		}
		byte[] bytes = encoding.GetBytes(value);
		int byteCount = bytes.Length;
		// Example: "ab" in UTF-16 becomes "ab\0", which is 6 bytes with prefix 3; 10 bytes are
		// written, padded to 12. In a single-byte ANSI encoding the prefix is 3 and 7 bytes are
		// written when unpadded.
		int charCount = (encoding is System.Text.UnicodeEncoding) ? value.Length : byteCount;
		byte[] lengthBytes = System.BitConverter.GetBytes (charCount);
		stream.Write (lengthBytes, 0, lengthBytes.Length);
		stream.Write (bytes, 0, byteCount);
		int written = 4 + byteCount;
		if (pad) {
			int remainder = written % 4;
			if (remainder != 0) {
				for (int i = 0, padCount = 4 - remainder; i < padCount; i++) {
					stream.WriteByte ((byte)0);
				}
				written += 4 - remainder;
			}
		}
		return (written);
	}

	public static void PadToMultipleOfFour (System.IO.Stream stream, ref int size) {
		// Size grows with each pad byte, so the caller's running count stays equal to the bytes
		// written.
		int remainder = size % 4;
		if (remainder != 0) {
			int i = 0;
			int padCount = 4 - remainder;
			while (i < padCount) {
				stream.WriteByte ((byte)0);
				i++;
				size++;
			}
		}
	}
    #endregion

	/// <summary>
	/// Only one trailing NUL is removed.
	/// </summary>
	private static string TrimNul (string value) {
		int length = string.IsNullOrEmpty (value) ? 0 : value.Length;
		if (length > 0 && value[length - 1] == 0) { // NUL Removal
			value = value.Substring (0, length - 1);
		}
		return (value);
	}


}
