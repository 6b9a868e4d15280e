/*
 * Holds one font entry of a binary font table: a fixed header followed by a block with the font
 * name, an optional alternate name after a null separator, and a two-byte terminator. c_ZCC parses
 * the entry from a byte array at an offset and uses the header's c_LJ6 index to split the names.
 * c_CBC writes the entry back, joining the names with a null and checking the bytes written
 * against c_QYB. The record length is stored in header.c_CJ6 as one less than c_QYB. The FontName
 * and AlternateName setters recompute it, which keeps the length in step with the names before
 * c_CBC runs. The pitch, family and TrueType flags share the single header byte c_XFB.
 */
using ComponentPro.Win32;
using System;
using System.Text;
using ComponentPro.Word;


namespace ComponentPro.Word
{
	[CLSCompliant(false)]
	internal class FontFamilyName : BinaryRecord
	{
		private const int MaxNameLength = 65;
		private const int PitchMask = 0x3;
		private const int TrueTypeMask = 0x4;
		private const int TrueTypeBit = 0x2;
		private const int FamilyMask = 0x70;
		private const int FamilyShift = 4;
		byte[] rawName = null;
		c_L6A header = new c_L6A();

		protected override FixedSizeStructure c_DU5
		{
			get
			{
				return header;
			}
		}

		byte LengthMinusOne { get { return header.c_CJ6; } }

		/// <summary>
		/// The header byte stores the total length minus one, so byte values 0 to 255 give record
		/// lengths 1 to 256.
		/// </summary>
		internal override int c_QYB { get { return (LengthMinusOne + 1); } }

		string fontName = string.Empty;
		string alternateName = string.Empty;

		internal FontFamilyName()
		{
		}

		#region To preserve
		/// <summary>
		/// Pitch is the two low bits of c_XFB, and the setter writes only when the value changes.
		/// </summary>
		internal byte Pitch
		{
			get
			{
				return (byte)ExtractBits(header.c_XFB, 0x3, 0);
			}
			set
			{
				if (Pitch != value)
					header.c_XFB = (byte)ReplaceBits(header.c_XFB, 0x3, value);
			}
		}

		internal bool IsTrueType
		{
			get
			{
				return IsBitSet(header.c_XFB, TrueTypeBit) ? true : false;
			}
			set
			{
				if (IsTrueType != value)
					header.c_XFB = (byte)WithBit(header.c_XFB, TrueTypeBit, value);
			}
		}

		/// <summary>
		/// Family sits in bits 4 to 6 of c_XFB (mask 0x70), so the getter shifts right by 4; a byte
		/// of 0x25 gives family 2.
		/// </summary>
		internal byte Family
		{
			get
			{
				return (byte)ExtractBits(header.c_XFB, FamilyMask, 4);
			}
			set
			{
				if (Family != value)
					header.c_XFB = (byte)ReplaceBits(header.c_XFB, FamilyMask, value);
			}
		}

		internal Int16 Weight
		{
			get
			{
				return header.c_NCE;
			}
			set
			{
				if (header.c_NCE != value)
					header.c_NCE = value;
			}
		}

		internal byte CharacterSet
		{
			get
			{
				return header.c_FJ6;
			}
			set
			{
				if (header.c_FJ6 != value)
					header.c_FJ6 = value;
			}
		}

		internal String FontName
		{
			get
			{
				return fontName;
			}
			set
			{
				if ((value == null) || (value.Length == 0))
					throw new ArgumentNullException("FontName is empty or nullable!");
				// The two names together may hold at most 65 characters, the same cap c_ZCC
				// applies to the name block when reading.
				if (value.Length + alternateName.Length > MaxNameLength)
					throw new ArgumentOutOfRangeException("FontName can not be large ( " + MaxNameLength + " - " + alternateName.ToString() + " ) symbols");
				if (fontName != value)
				{
					System.Text.Encoding encoding = System.Text.Encoding.Unicode;
					fontName = value;
					int nameBytes = encoding.GetByteCount(fontName);
					int alternateBytes = encoding.GetByteCount(alternateName);
					// Because c_QYB adds one to this value, the block comes out as the name, then
					// two bytes for the terminator, plus the alternate name and two more bytes
					// when there is one. For "Arial" alone, 10 name bytes give c_CJ6 = fixed + 11
					// and c_QYB = fixed + 12.
					int recordLength = header.c_QYB + nameBytes + 1 + (alternateBytes > 0 ? alternateBytes + 2 : 0);
					header.c_CJ6 = (byte)recordLength;
				}
			}
		}

		internal String AlternateName
		{
			get
			{
				return alternateName;
			}
			set
			{
				alternateName = value;
				System.Text.Encoding encoding = System.Text.Encoding.Unicode;
				// Unlike in FontName, a null or empty value adds nothing, so clearing the
				// alternate name shrinks the length back to name plus terminator; no length limit
				// is checked here.
				header.c_CJ6 = (byte)(header.c_QYB + encoding.GetByteCount(fontName) + 1 + (string.IsNullOrEmpty(value) ? 0 : encoding.GetByteCount(value) + 2));
			}
		}
		#endregion

		internal override void c_ZCC(byte[] c_CVM, int c_E6V, int c_PXN)
		{
			base.c_ZCC(c_CVM, c_E6V, c_PXN);

			// calculate the count of bytes in records without variable-length element
			int fixedLength = header.c_QYB;

			// Get index to variable part of data
			c_E6V += fixedLength;

			// Calc actually bytes for variable part
			int nameLength = c_QYB - fixedLength;
			// The name area is capped at 65 characters plus separator and terminator (two bytes each) even if the
			// declared record is longer.
			if (nameLength > (MaxNameLength + 2) * 2)
				nameLength = (MaxNameLength + 2) * 2;
			// Rejects a block too short to hold the two-byte terminator, and any block that would
			// run past the end of the array.
			if (nameLength < 2 || c_E6V < 0 || c_E6V > c_CVM.Length || nameLength > c_CVM.Length - c_E6V)
				throw new ArgumentException("Length of FFN record data is incorrect!");

			// copy variable part of data
			rawName = new byte[nameLength];
			Array.Copy(c_CVM, c_E6V, rawName, 0, nameLength);

			//String block
			fontName = ReadCountedString(c_CVM, c_E6V, (ushort)(nameLength - 2));

			// c_LJ6 is the character index where the alternate name starts, one past the
			// separator: for "Arial\0Helv" with c_LJ6 = 6, the alternate name is "Helv" and the
			// main name is "Arial". Without a usable index, everything after the first null is
			// dropped.
			if (header.c_LJ6 != 0 && header.c_LJ6 <= fontName.Length)
			{
				alternateName = fontName.Substring((int)header.c_LJ6);
				fontName = fontName.Substring(0, header.c_LJ6 - 1);
			}
			else
				fontName = fontName.Split(new char[] { '\0' })[0];
		}

		internal override int c_CBC(byte[] c_CVM, int c_E6V)
		{
			int start = c_E6V;
			// Appends the alternate name after a null and records its offset. The names are joined
			// into a local copy, so fontName keeps only the main name.
			string fullName = fontName;
			if (AlternateName != String.Empty)
			{
				// This matches the split in c_ZCC: for "Arial" the index is 6, just after the
				// separator.
				header.c_LJ6 = (byte)(fontName.Length + 1);
				fullName = fontName + '\0' + AlternateName;
			}

			// This block add information from zero-record
			base.c_CBC(c_CVM, c_E6V);

			c_E6V += header.c_QYB;

			c_QKW(c_CVM, fullName, ref c_E6V);

			// These two zero bytes are the terminator counted in c_QYB.
			c_CVM[c_E6V++] = 0x00;
			c_CVM[c_E6V++] = 0x00;

			// The bytes written must equal c_QYB, because FontTable sizes and steps through
			// entries by that length; any drift between the stored length and the names throws
			// here.
			if ((c_E6V - start) != c_QYB)
				throw new Exception("Length of FFN record data is incorrect!");
			return c_E6V;
		}
	}
}
