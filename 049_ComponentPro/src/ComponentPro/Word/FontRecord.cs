/*
 * Reads and writes one font entry of a binary font table: a fixed header followed by a UTF-16
 * name, optionally joined to an alternate name by a null character. Pitch, TrueType and family
 * share the header's flags byte. The record's byte size comes from the header's length byte. The
 * name setters recompute that byte from the Unicode byte counts. Read decodes and splits the
 * names. Write rejoins them, emits header, names and a two-byte terminator, and checks the written
 * count against Size.
 */
using System;
using System;
using System.Windows;
using ComponentPro;
using ComponentPro.Windows;
using ComponentPro.Windows.Controls;
using ComponentPro.Word;
namespace ComponentPro.Word
{
	[CLSCompliant(false)]
	class FontRecord : BinaryRecord
	{
		const int MaxNameLength = 65;
		/// <summary>
		/// Pitch request occupies bits 0 and 1 of the flags byte.
		/// </summary>
		const int PitchRequestMask = 3;
		const int TrueTypeGetMask = 4;
		const int TrueTypeSetMask = 2;
		/// <summary>
		/// 112 is 0x70, so the family occupies bits 4 to 6, read back with a shift of 4 into the
		/// range 0 to 7.
		/// </summary>
		const int FontFamilyMask = 112;
		const int FontFamilyShift = 4;
		private byte[] _rawName;
		protected override RecordStructure Structure
		{
			get { return _header; }
		}
		private byte LengthMinusOne
		{
			get { return _header.LengthMinusOne; }
		}
		internal override int Size
		{
			// The header keeps the length minus one, so a stored 0 means a 1-byte record.
			get { return LengthMinusOne + 1; }
		}
		internal byte PitchRequest
		{
			get { return ((byte)BinaryRecord.GetBits(_header.Flags, PitchRequestMask, 0)); }
			set
			{
				if (PitchRequest != value)
				{
					_header.Flags = (byte)BinaryRecord.SetBits(_header.Flags, PitchRequestMask, value);
				}
			}
		}
		internal bool IsTrueType
		{
			get { return BinaryRecord.HasFlag(_header.Flags, TrueTypeGetMask); }
			set
			{
				if (IsTrueType != value)
				{
					_header.Flags = (byte)BinaryRecord.SetFlag(_header.Flags, TrueTypeGetMask, value);
				}

			}
		}
		internal byte FontFamily
		{
			get { return ((byte)BinaryRecord.GetBits(_header.Flags, FontFamilyMask, 4)); }
			set
			{
				if (FontFamily != value)
				{
					_header.Flags = (byte)BinaryRecord.SetBits(_header.Flags, FontFamilyMask, value);
				}
			}
		}
		internal short Weight
		{
			get { return _header.Weight; }
			set
			{
				if (_header.Weight != value)
				{
					_header.Weight = value;
				}
			}
		}
		internal byte CharSet
		{
			get { return _header.CharSet; }
			set
			{
				if (_header.CharSet != value)
				{
					_header.CharSet = value;
				}
			}
		}
		internal string FontName
		{
			get { return _fontName; }
			set
			{
				// The main and alternate names together must fit in 65 characters; with alternate
				// "Helv" (4 chars) the main name may have up to 61.
				if ((value == null) || (value.Length == 0))
					throw new ArgumentNullException("FontName is empty or nullable!");
				if (((value.Length + _alternateName.Length) > MaxNameLength))
					throw new ArgumentOutOfRangeException("FontName can not be large ( 65 - " + _alternateName + " ) symbols");

				if (_fontName != value)
				{
					var encoding = System.Text.Encoding.Unicode;
					_fontName = value;
					int nameByteCount = encoding.GetByteCount(_fontName);
					int alternateByteCount = encoding.GetByteCount(_alternateName);
					// Record length is header size plus UTF-16 name bytes plus 1, plus the
					// alternate's bytes and 2 more when one exists; "Arial" alone adds 10 + 1
					// bytes after the header.
					int recordLength = _header.Size + nameByteCount + 1 + (alternateByteCount > 0 ? alternateByteCount + 2 : 0);
					_header.LengthMinusOne = (byte)recordLength;
				}
			}
		}
		///<summary>
		/// Text String contains alternate font name.
		/// </summary>
		internal string AlternateName
		{
			get { return _alternateName; }
			set
			{
				_alternateName = value;
				var encoding = System.Text.Encoding.Unicode;
				// Same length formula as the FontName setter, but here an empty or null alternate
				// adds nothing.
				_header.LengthMinusOne = (byte)(_header.Size + encoding.GetByteCount(_fontName) + 1 + (string.IsNullOrEmpty(value) ? 0 : encoding.GetByteCount(value) + 2));
			}
		}

		FontRecordHeader _header = new FontRecordHeader();
		private string _fontName = string.Empty;
		private string _alternateName = string.Empty;

		internal FontRecord()
			: base()
		{ }

		internal override void Read(byte[] sourceData, int offset, int length)
		{
			int headerSize = _header.Size;
			// The header must fit both in the declared length and in what is left of the buffer
			// before any field is decoded.
			if (offset < 0 || length < headerSize || sourceData.Length - offset < headerSize)
				throw new ArgumentException("FFN record data is truncated.");
			base.Read(sourceData, offset, length);
			offset += headerSize;
			// Name bytes are whatever the header's length leaves after the fixed header.
			int nameLength = Size - headerSize;
			// Longer names are cut to 65 characters plus separator and terminator before decoding,
			// so the rest of the record is not read.
			if (nameLength > (MaxNameLength + 2) * 2)
				nameLength = (MaxNameLength + 2) * 2;
			// At least the 2-byte terminator must be present, and the name bytes must not run past
			// the buffer.
			if (nameLength < 2 || nameLength > sourceData.Length - offset)
				throw new ArgumentException("Length of FFN record data is incorrect!");
			_rawName = new byte[nameLength];
			Array.Copy(sourceData, offset, _rawName, 0, nameLength);

			// The last 2 bytes are the terminator and are not decoded.
			_fontName = BinaryRecord.ReadUnicodeString(sourceData, offset, (ushort)(nameLength - 2));
			// AlternateNameOffset counts characters: for "Arial\0Helv" it is 6, giving alternate
			// "Helv" and main name "Arial" without the separator.
			if (_header.AlternateNameOffset != 0 && _header.AlternateNameOffset <= _fontName.Length)
			{
				_alternateName = _fontName.Substring(_header.AlternateNameOffset);
				_fontName = _fontName.Substring(0, _header.AlternateNameOffset - 1);
			}
			else
			{
				// Without a usable offset, anything after the first null character is dropped.
				char[] sep = new char[] { '\0' };
				var tmp = _fontName.Split(sep);
				_fontName = tmp[0];
			}
		}
		internal override int Write(byte[] data, int offset)
		{
			int startOffset = offset;
			// The names are joined into a local copy, so _fontName keeps only the main name.
			string fullName = _fontName;
			if (AlternateName != string.Empty)
			{
				// The offset points one character past the separator, matching how Read splits the
				// names.
				_header.AlternateNameOffset = (byte)(_fontName.Length + 1);
				fullName = _fontName + '\0' + AlternateName;
			}
			base.Write(data, offset);
			offset += _header.Size;
			BinaryRecord.WriteUnicodeString(data, fullName, ref offset);
			// Two zero bytes form the UTF-16 null terminator.
			data[offset++] = 0;
			data[offset++] = 0;

			// Throws when the header's length byte does not match the bytes actually written.
			if (offset - startOffset != Size)
				throw new Exception("Length of FFN record data is incorrect!");
			return offset;
		}
	}
}
