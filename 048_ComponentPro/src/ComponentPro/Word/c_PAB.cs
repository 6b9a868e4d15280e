/*
 * Parses and writes an OLE CompObj-style stream. The stream is a 28-byte header, then
 * length-prefixed ASCII user type, clipboard format and ProgId fields. When a marker value matches
 * UnicodeMarker, the same three fields follow in UTF-16. One constructor reads a whole
 * CompoundFileStream and hands the bytes to c_ZCC; the other fills the header and the ASCII
 * strings from an OleObjectType so that c_HV7 can write them out. c_QYB reports the parsed buffer
 * length, or DefaultSize when nothing has been parsed, and the nested CompObjHeader reads and
 * writes the fixed header part.
 */
using System;
using System.IO;
using System.Text;

namespace ComponentPro.Word
{
	/// <summary>
	/// Represents the OLE compound object stream
	/// </summary>
	internal class c_PAB : FixedSizeStructure
	{
		/// <summary>
		/// Size reported by c_QYB while size is still zero, which is the case for objects built
		/// from an OleObjectType.
		/// </summary>
		const int DefaultSize = 93;
		/// <summary>
		/// Upper bound on a clipboard-format marker that is not one of the two special values; a
		/// larger value makes c_ZCC reject the stream.
		/// </summary>
		const int MaxClipboardFormatLength = 400;
		/// <summary>
		/// A length field above this bound is not read: the string stays empty and the offset is
		/// not moved past its bytes. For the UTF-16 ProgId the bound counts bytes, so at most 20
		/// characters.
		/// </summary>
		const int MaxProgIdLength = 40;
		const uint UnicodeMarker = 0x71b239f4;

		/// <summary>
		/// Zero until c_ZCC sets it to the length of the parsed buffer.
		/// </summary>
		int size = 0;
		#region Private Fields

		// Fields
		CompObjHeader header;
		string userType = string.Empty;
		string clipboardFormat = string.Empty;
		string progId = string.Empty;
		/// <summary>
		/// Overwritten by c_ZCC; the UTF-16 section is parsed only when the value read equals
		/// UnicodeMarker.
		/// </summary>
		uint unicodeMarker = UnicodeMarker;
		string unicodeUserType = string.Empty;
		string unicodeClipboardFormat = string.Empty;
		string unicodeProgId = string.Empty;

		#endregion

		#region Constructors and Destructor
		/// <summary>
		/// Creates the object from a stream
		/// </summary>
		internal c_PAB(CompoundFileStream stream)
		{
			// The whole stream is read into one buffer and parsed from offset 0.
			Byte[] data = new Byte[stream.Length];
			stream.Read(data, 0, data.Length);

			c_ZCC(data, 0);
		}

		/// <summary>
		/// Creates the object for the given object type
		/// </summary>
		internal c_PAB(OleObjectType objectType)
		{
			// The default header carries the constant signature and version and 20 zero reserved
			// bytes, which c_HV7 writes first.
			this.header = new CompObjHeader();

			switch (objectType)
			{
				case OleObjectType.AdobeAcrobatDocument:
					{
						// Strings keep a trailing '\0' because WriteAsciiString prefixes the byte
						// count of the text as given, so the terminator is counted: "Wave Sound\0"
						// is written as length 11 followed by 11 bytes.
						this.userType = "Acrobat Document\0";
						this.progId = "AcroExch.Document.7\0";

						break;
					}

				case OleObjectType.WaveSound:
					{
						this.userType = "Wave Sound\0";
						this.progId = "SoundRec\0";

						break;
					}
				case OleObjectType.BitmapImage:
				case OleObjectType.MediaClip:
				case OleObjectType.Equation:
				case OleObjectType.GraphChart:
				case OleObjectType.Excel_97_2003_Worksheet:
				case OleObjectType.ExcelBinaryWorksheet:
				case OleObjectType.ExcelChart:
				case OleObjectType.ExcelMacroWorksheet:
				case OleObjectType.ExcelWorksheet:
				case OleObjectType.PowerPoint_97_2003_Presentation:
				case OleObjectType.PowerPoint_97_2003_Slide:
				case OleObjectType.PowerPointMacroPresentation:
				case OleObjectType.PowerPointMacroSlide:
				case OleObjectType.PowerPointPresentation:
				case OleObjectType.PowerPointSlide:
				case OleObjectType.Word_97_2003_Document:
				case OleObjectType.WordDocument:
				case OleObjectType.WordMacroDocument:
				case OleObjectType.MIDISequence:
				case OleObjectType.Package:
				case OleObjectType.VideoClip:
					{
						// The user type comes from OleProgIds.c_EQC with true, plus a terminator;
						// progId stays empty for these types.
						this.userType = OleProgIds.c_EQC(objectType, true) + '\0';
						break;
					}
				case OleObjectType.VisioDrawing:
				case OleObjectType.OpenDocumentPresentation:
				case OleObjectType.OpenDocumentSpreadsheet:
				case OleObjectType.OpenDocumentText:
				case OleObjectType.OpenOfficeSpreadsheet1_1:
				case OleObjectType.OpenOfficeText_1_1:
				// These types, and any unlisted one, leave every string empty, so c_HV7 writes
				// three zero length prefixes after the header.
				default:
					{
						break;
					}
			}
		}
		#endregion Constructors and Destructor
		internal override int c_QYB
		{
			get
			{
				if (size == 0)
				{
					size = DefaultSize;
				}
				return size;
			}
		}

		internal string c_PU
		{
			get
			{
				return userType;
			}
		}

		internal string c_DV7
		{
			get
			{
				return progId;
			}
		}

		internal override void c_ZCC(Byte[] buffer, int offset)
		{
			// size is the full buffer length, not the number of bytes consumed from offset.
			size = buffer.Length;

			int length = 0;

			Encoding ascii = new ASCIIEncoding();
			Encoding unicode = new UnicodeEncoding();

			this.header = new CompObjHeader();
			// The header parses from the same buffer, and offset then skips its 28 bytes.
			this.header.c_ZCC(buffer, offset);
			offset += this.header.c_QYB;

			// A length of zero or less skips the user type and leaves it empty.
			length = FixedSizeStructure.c_SKE(buffer, ref offset);

			if (length > 0)
			{
				CheckLength(buffer, offset, length);
				Byte[] userTypeBytes = FixedSizeStructure.c_VHE(buffer, (int)length, ref offset);
				this.userType = ascii.GetString(userTypeBytes);
			}
			// The clipboard marker is read even when the user type was empty, but it is checked
			// only when the user type length was positive.
			uint marker = FixedSizeStructure.ReadUInt32(buffer, ref offset);

			if (length > 0)
			{
				// Marker 0xFFFFFFFF or 0xFFFFFFFE means a 4-byte value follows, which is kept as
				// an ASCII string; any other marker up to 400 is accepted without reading further
				// bytes.
				if (marker == 0xFFFFFFFF || marker == 0xFFFFFFFE)
				{
					Byte[] formatBytes = FixedSizeStructure.c_VHE(buffer, 0x04, ref offset);
					this.clipboardFormat = ascii.GetString(formatBytes) ;
				}
				else if (marker > MaxClipboardFormatLength)
				{
					throw new InvalidDataException("OLE stream in not valid");
				}
			}

			length = FixedSizeStructure.c_SKE(buffer, ref offset);

			// A ProgId length of zero or less, or of 41 or more, reads nothing here.
			if (length > 0 && length <= MaxProgIdLength)
			{
				CheckLength(buffer, offset, length);
				Byte[] progIdBytes = FixedSizeStructure.c_VHE(buffer, (int)length, ref offset);
				this.progId = ascii.GetString(progIdBytes);

			}

			// When this value is anything other than UnicodeMarker, parsing stops here and the
			// Unicode fields stay empty.
			this.unicodeMarker = FixedSizeStructure.ReadUInt32(buffer, ref offset);

			if (this.unicodeMarker == UnicodeMarker)
			{
				// This length is passed to c_VHE as a byte count and decoded as little-endian
				// UTF-16, so 10 bytes give 5 characters.
				length = FixedSizeStructure.c_SKE(buffer, ref offset);

				if (length > 0)
				{
					CheckLength(buffer, offset, length);
					Byte[] unicodeUserTypeBytes = FixedSizeStructure.c_VHE(buffer, (int)length, ref offset);
					this.unicodeUserType = unicode.GetString(unicodeUserTypeBytes);
				}

				marker = FixedSizeStructure.ReadUInt32(buffer, ref offset);

				// A zero marker means no Unicode clipboard format and no bytes to skip.
				if (marker > 0)
				{
					if (marker == 0xFFFFFFFF || marker == 0xFFFFFFFE)
					{
						Byte[] unicodeFormatBytes = FixedSizeStructure.c_VHE(buffer, 0x04, ref offset);
						this.unicodeClipboardFormat = unicode.GetString(unicodeFormatBytes);
					}
					else if (marker > MaxClipboardFormatLength)
					{
						throw new InvalidDataException("OLE stream in not valid");
					}
				}

				length = FixedSizeStructure.c_SKE(buffer, ref offset);

				if (length > 0 && length <= MaxProgIdLength)
				{
					CheckLength(buffer, offset, length);
					Byte[] unicodeProgIdBytes = FixedSizeStructure.c_VHE(buffer, (int)length, ref offset);
					this.unicodeProgId = unicode.GetString(unicodeProgIdBytes);

				}
			}
		}

		internal override int c_CBC(byte[] buffer, int offset)
		{
			throw new NotImplementedException("Not implemented");
		}

		private static void CheckLength(Byte[] buffer, int offset, int length)
		{
			// Rejects a negative or past-the-end offset and any length that runs beyond the
			// buffer. With 100 bytes, offset 90 and length 11, the length exceeds the 10 remaining
			// bytes and the method throws.
			if (offset < 0 || offset > buffer.Length || length > buffer.Length - offset)
			{
				throw new InvalidDataException("OLE stream in not valid");
			}
		}

		private void WriteZeros(CompoundStorageNode writer, int count)
		{
			Byte[] zeros = new Byte[count];
			writer.Write(zeros, 0, count);
		}

		private void WriteAsciiString(CompoundStorageNode writer, string text)
		{
			// Each string is written as a 4-byte length from c_KRC followed by its bytes; an empty
			// string writes only a zero length.
			Byte[] lengthBytes = new Byte[4];
			Encoding ascii = new ASCIIEncoding();
			int position = 0;

			// ASCIIEncoding replaces any character above 0x7F with '?', so non-ASCII names are not
			// kept.
			Byte[] textBytes = ascii.GetBytes(text);

			FixedSizeStructure.c_KRC(lengthBytes, ref position, textBytes.Length);
			writer.Write(lengthBytes, 0, lengthBytes.Length);
			if (textBytes.Length > 0)
			{
				writer.Write(textBytes, 0, textBytes.Length);
			}
		}

		internal void c_HV7(CompoundStorageNode writer)
		{
			// Output is the 28-byte header, the three prefixed ASCII strings and 16 zero bytes;
			// the Unicode fields are not written. For WaveSound that is 28 + (4+11) + 4 + (4+9) +
			// 16 = 76 bytes. When c_ZCC reads this back, the first zero block is taken as the
			// Unicode marker, which does not match UnicodeMarker, so the Unicode section is
			// skipped.
			int reservedSize = 0x4;
			this.header.Write(writer);

			this.WriteAsciiString(writer, this.userType);
			this.WriteAsciiString(writer, this.clipboardFormat);
			this.WriteAsciiString(writer, this.progId);
			this.WriteZeros(writer, reservedSize);

			this.WriteZeros(writer, reservedSize);
			this.WriteZeros(writer, reservedSize);
			this.WriteZeros(writer, reservedSize);

		}

		#region CompObjHeader

		/// <summary>
		/// Fixed 28-byte header, reported by c_QYB as HeaderSize: a 4-byte signature, a 4-byte
		/// version and 20 reserved bytes.
		/// </summary>
		class CompObjHeader : FixedSizeStructure
		{

			#region Constants

			internal const int HeaderSize = 28;
			internal const int ReservedSize = 20;

			#endregion

			#region Private Fields

			// Fields
			internal Int32 signature;
			internal Int32 version;
			internal Byte[] reserved;

			#endregion
			internal override int c_QYB
			{
				get
				{
					return HeaderSize;
				}
			}
			#region Constructors

			/// <summary>
			/// default constructor
			/// </summary>
			internal CompObjHeader()
			{
				// Same signature and version that c_CBC writes; reserved stays all zero until
				// c_ZCC or c_CBC replaces it.
				this.signature = -0x1FFFF;
				this.version = 0xA03;
				this.reserved = new Byte[ReservedSize];
			}

			#endregion

			/// <summary>
			/// Reads 4 + 4 + 20 bytes starting at offset; offset is local, so callers advance by
			/// c_QYB themselves.
			/// </summary>
			internal override void c_ZCC(Byte[] buffer, int offset)
			{
				this.signature = FixedSizeStructure.c_SKE(buffer, ref offset);
				this.version = FixedSizeStructure.c_SKE(buffer, ref offset);
				this.reserved = FixedSizeStructure.c_VHE(buffer, ReservedSize, ref offset);
			}

			/// <summary>
			/// Writes the constant signature and version rather than the fields, replaces reserved
			/// with a fixed 20-byte table, and returns the offset just past the 28 bytes written.
			/// </summary>
			internal override int c_CBC(byte[] buffer, int offset)
			{
				FixedSizeStructure.c_KRC(buffer, ref offset, -0x1FFFF);
				FixedSizeStructure.c_KRC(buffer, ref offset, 0xA03);
				this.reserved = new Byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0x65, 0xca, 0x1, 0xb8, 0xFC, 0xA1, 0xD0, 0x11, 0x85, 0xad, 0x44, 0x45, 0x53, 0x54, 0, 0 };
				FixedSizeStructure.c_B05(buffer, ref offset, this.reserved);
				

				return offset;
			}

			internal void Write(CompoundStorageNode writer)
			{

				int fieldSize = 0x4;

				// BitConverter.GetBytes gives exactly 4 bytes per Int32 in the machine's byte
				// order.
				Byte[] bytes = System.BitConverter.GetBytes(this.signature);
				writer.Write(bytes, 0, fieldSize);
				bytes = System.BitConverter.GetBytes(this.version);
				writer.Write(bytes, 0, fieldSize);
				// A null reserved array is written as 20 zero bytes, so the header keeps its
				// 28-byte size.
				if (this.reserved == null)
				{
					writer.Write(new Byte[ReservedSize], 0, ReservedSize);
					return;
				}

				writer.Write(this.reserved, 0, ReservedSize);
			}

		}
		#endregion
	}
}
