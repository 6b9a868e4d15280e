/*
 * Holds one string both as ASCII and as UTF-16 bytes and lays them out around the four-byte
 * Marker. The layout is two bytes holding the ASCII length, the ASCII bytes, two zero bytes,
 * Marker, two bytes holding that length again, then the UTF-16 bytes. c_HV7 writes this layout
 * into a buffer of c_QYB bytes, and c_ZCC finds Marker to split a buffer back into the two parts.
 */
using System;
using System.Text;

namespace ComponentPro.Word
{
	internal class c_RAB : c_N4A
	{
		const int EmptySize = 0;
		const int Marker = -858997829;
		const int MarkerSize = 0x4;

		#region Private Fields

		// Fields
		Byte[] asciiBytes;
		Byte[] unicodeBytes;
		readonly string text;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the object from a stream
		/// </summary>
		internal c_RAB(c_CTA stream)
		{
			Byte[] data = new Byte[stream.Length];
			stream.Read(data, 0, data.Length);

			c_ZCC(data, 0);
		}

		/// <summary>
		/// Creates the object from a string
		/// </summary>
		internal c_RAB(string value)
		{
			this.text = value;
			Encoding ascii = new ASCIIEncoding();
			Encoding unicode = new UnicodeEncoding();

			this.asciiBytes = ascii.GetBytes(this.text);
			this.unicodeBytes = unicode.GetBytes(this.text);
		}

		#endregion Constructors
		internal override int c_QYB
		{
			get
			{
				if (this.asciiBytes != null && this.unicodeBytes != null)
				{
					// Ten bytes of lengths, padding and marker, plus two zero bytes at the end:
					// for "AB" that is 2 + 4 + 12 = 18 bytes, of which c_HV7 fills 16.
					return this.asciiBytes.Length + unicodeBytes.Length + 4 + 8;
				}
				return 0;
			}
		}
		internal override void c_ZCC(Byte[] buffer, int offset)
		{

			int position = 0;

			// Each pass reads four bytes at position and then steps back three, so the window
			// slides one byte at a time; after a match, position sits just past Marker.
			for (int i = 0, length = buffer.Length; i < length; i++)
			{
				if (position > 0)
				{
					position -= 3;
				}

				int value = c_N4A.c_SKE(buffer, ref position);

				if (value == Marker)
				{
					break;
				}
			}

			Byte[] asciiPart = new Byte[position - MarkerSize];

			int readOffset = 2;
			// With "AB" in 18 bytes, Marker sits at 6 and position ends at 10, so 10 - 8 = 2 ASCII
			// bytes are read from offset 2. readOffset then moves to 12, and 18 - 6 - 4 - 2 - 2 =
			// 4 UTF-16 bytes are read.
			this.asciiBytes = c_N4A.c_VHE(buffer, position - MarkerSize - 4, ref readOffset);
			readOffset += 2 + MarkerSize + 2;

			int unicodeLength = buffer.Length - asciiPart.Length - MarkerSize - 2 - 2;
			this.unicodeBytes = c_N4A.c_VHE(buffer, unicodeLength, ref readOffset);
		}

		internal override int c_CBC(byte[] buffer, int offset)
		{
			throw new NotImplementedException("Not implemented");
		}

		internal void c_HV7(c_BVA writer)
		{

			Byte[] bytes = new Byte[c_QYB];
			int position = 0;
			// Only the low byte of the length is set; the byte after it stays zero.
			bytes[position] = (Byte)this.asciiBytes.Length;
			position += 2;
			c_N4A.c_B05(bytes, ref position, this.asciiBytes);
			position += 2;
			c_N4A.c_B05(bytes, ref position, System.BitConverter.GetBytes(Marker));
			bytes[position] = (Byte)this.asciiBytes.Length;
			position += 2;
			c_N4A.c_B05(bytes, ref position, this.unicodeBytes);
			writer.Write(bytes, 0, bytes.Length);

		}

	}
}
