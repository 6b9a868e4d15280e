/*
 * Reads and writes the binary data block of a document form field (text input, check box or
 * drop-down): a descriptor header, a 16-bit flags word, size limits, length-prefixed strings and,
 * for drop-downs, an item list. The flags word is shared state, since the form type, result code,
 * text type and several option bits are all packed into it. Each property reads or rewrites only
 * its own bits. The reading constructor accepts two layouts, selected by a 0xFF lead byte, and
 * decodes the strings to match. Write always emits the layout with four 0xFF marker bytes and
 * UTF-16 strings, then seeks back to patch the header with the total length.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using ComponentPro.Word;


namespace ComponentPro.Word
{
	internal class FormFieldData
	{
		/// <summary>
		/// A sentinel result code meaning the field holds no result of its own, so Checked and
		/// SelectedIndex fall back to the defaults.
		/// </summary>
		internal const int NoResult = 25;

		FieldType fieldType;

		PictureDescriptor header = null;

		ushort flags;
		ushort maxLength;
		ushort checkBoxSize;
		string name = null;
		string defaultText;
		bool defaultChecked = false;
		ushort defaultIndex = 0;
		string result;
		string helpText;
		string statusText;
		string entryMacro;
		string exitMacro;
		List<string> items = null;

		bool isExtended = false;

		internal FormFieldType FormType
		{
			// The low two bits give the form type; the first constructor seeds them with 0, 1 and
			// 2 for text, check box and drop-down.
			get { return (FormFieldType)(flags & (int)0x03); }
		}
		
		internal FieldType Type
		{
			get { return fieldType; }
		}

		internal short Flags
		{
			get { return (short)flags; }
			set { flags = (ushort)value; }
		}

		internal int MaxLength
		{
			get { return maxLength; }
			set { maxLength = (ushort)value;  }
		}

		internal int CheckBoxSize
		{
			get { return checkBoxSize; }
			set { checkBoxSize = (ushort)value; }
		}

		internal string Name
		{
			get { return name; }
			set { name = value; }
		}

		internal bool Checked
		{
			get 
			{
				// Codes other than 0, 1 and NoResult are rejected rather than treated as checked.
				switch(ResultCode)
				{
					case 0x00:
						return false;
					case 0x01:
						return true;
					case NoResult:
						return defaultChecked;
					default:
						throw new ArgumentException("Unsupported checkbox field value found.");
				}
			}
			set { ResultCode = value ? 0x01 : 0x00; }
		}

		internal bool DefaultChecked
		{
			get { return defaultChecked; }
			set { defaultChecked = value; }
		}

		internal int DefaultIndex
		{
			get { return defaultIndex; }
			set { defaultIndex = (ushort)value; }
		}

		internal string DefaultText
		{
			get { return defaultText; }
			set { defaultText = value;}
		}

		internal string Result
		{
			get { return result; }
			set { result = value; }
		}

		internal int ResultCode
		{
			// Bits 2 to 6 hold the result code, so it ranges from 0 to 31; the setter clears those
			// bits before shifting the new value in. A check box built by the first constructor
			// therefore has flags 0x01 | (25 << 2) = 0x65.
			get { return ((flags & 0x7C) >> 2); }
			set 
			{
				flags = (ushort)((flags & ~(0x7C)) | (value << 2)); 
			}
		}

		internal string HelpText
		{
			get { return helpText; }
			set { helpText = value; }
		}

		internal string StatusText
		{
			get { return statusText; }
			set { statusText = value; }
		}

		internal string EntryMacro
		{
			get { return entryMacro; }
			set { entryMacro = value; }
		}

		internal string ExitMacro
		{
			get { return exitMacro; }
			set { exitMacro = value; }
		}

		internal int SelectedIndex
		{
			get
			{
				// Any stored code other than NoResult is used directly as the item index.
				if (ResultCode != NoResult)
					return ResultCode;
				return defaultIndex;
			}

			set { ResultCode = value; }
		}

		internal List<string> Items
		{
			// Items is created only for drop-down fields; for the other types it stays null and
			// SelectedItem throws.
			get { return items; }
		}

		internal string SelectedItem
		{
			get
			{
				return items[SelectedIndex];
			}
			set
			{
				// Matching ignores case and stops at the first hit; a value not in the list leaves
				// the selection unchanged.
				for (int i = 0; i < items.Count; ++i)
				{
					if (String.Compare(items[i], value, true) == 0)
					{
						SelectedIndex = i;
						break;
					}
				}
			}
		}

		internal bool CalculateOnExit
		{
			// Option bits live in the same flags word: bit 14 here, bit 10 for ExactSize and bit 9
			// for IsProtected, each set to 1 or 0 through ReplaceBits.
			get { return ((flags & (int)0x4000) != 0); }
			set { flags = (ushort)BinaryRecord.ReplaceBits((int)flags, 0x4000, 14, value ? 1 : 0); }
		}

		internal bool ExactSize
		{
			get { return ((flags & (int)0x0400) != 0); }
			set { flags = (ushort)BinaryRecord.ReplaceBits((int)flags, 0x0400, 10, value ? 1 : 0); }
		}

		internal bool IsProtected
		{
			get { return ((flags & (int)0x0200) != 0); }
			set { flags = (ushort)BinaryRecord.ReplaceBits((int)flags, 0x0200, 9, value ? 1 : 0); }
		}

		internal TextFormFieldType TextType
		{
			// Text type uses bits 11 to 13 (mask 0x3800), giving values 0 to 7.
			get { return (TextFormFieldType)((flags & (int)0x3800) >> 11); }
			set { flags = (ushort)((flags & ~(0x3800)) | (((int)value) << 11)); }
		}

		internal FormFieldData(FieldType type)
		{
			fieldType = type; // field type
			// Each type starts with its form-type bits, and after the header is built the result
			// code is set to NoResult, so a new field reports its defaults.
			switch (type)
			{
				case FieldType.FieldFormTextInput:
					flags = 0x00;
					break;
				case FieldType.FieldFormCheckBox:
					flags = 0x01;
					break;
				case FieldType.FieldFormDropDown:
					flags = 0x8002;
					items = new List<string>();
					break;
				default:
					throw new Exception("Unknown field type.");
			}

			header = new PictureDescriptor();
			ResultCode = NoResult;
		}

		internal FormFieldData(FieldType type, BinaryReader reader)
		{
			fieldType = type; // field type

			long start = reader.BaseStream.Position;

			header = new PictureDescriptor(reader);

			byte firstByte = 0;

			// The rest of the block is parsed only when the header declares more than 68 bytes;
			// otherwise every field keeps its default, with name, strings and items left null.
			if (header.TotalLength > 68)
			{

				firstByte = reader.ReadByte();

				// A 0xFF lead byte marks the extended layout: three more marker bytes are skipped
				// and the real low flags byte follows. For bytes FF FF FF FF 65 00, the flags
				// become (0x00 << 8) + 0x65 = 0x65.
				if (firstByte == 255)
				{
					reader.BaseStream.Position += 3;
					firstByte = reader.ReadByte();
					isExtended = true;
				}
				
				flags = reader.ReadByte();

				if (isExtended)
					flags = (ushort)((flags << 8) + firstByte);
				else if (firstByte != 255)
					flags = (ushort)(flags + firstByte);

				maxLength = reader.ReadUInt16();		// 2 bytes
				checkBoxSize = reader.ReadUInt16();		// 2 bytes

				// The older layout has two extra bytes here, which are skipped; Write never emits
				// them.
				if (!isExtended)
					reader.BaseStream.Position += 2;

				name = ReadString(reader, true); // field name
				// Only the type-specific default follows the name. Link fields are refused, and
				// any other type reads nothing here, so the stream must match the type passed in.
				switch (type)
				{
					case FieldType.FieldFormTextInput:
						defaultText = ReadString(reader, true); //default text
						break;
					case FieldType.FieldFormCheckBox:
						defaultChecked = (reader.ReadUInt16() != 0); // default state
						break;
					case FieldType.FieldFormDropDown:
						defaultIndex = reader.ReadUInt16(); // default index
						break;
					case FieldType.FieldLink:
						throw new NotImplementedException("Link fields are not yet supported");
				}
				result = ReadString(reader, true); // Result
				helpText = ReadString(reader, true); // Help text key
				statusText = ReadString(reader, true); // StatusText - F1
				entryMacro = ReadString(reader, true); // EntryMacro
				exitMacro = ReadString(reader, true); // ExitMacro
				if (type == FieldType.FieldFormDropDown)
				{
					// The 16-bit value before the count is skipped; Write puts 0xFFFF there.
					reader.ReadUInt16();

					int count = reader.ReadInt32();
					// Each item takes at least one byte, so a count larger than the bytes
					// remaining in the stream is rejected before the list is filled.
					if (count < 0 || count > reader.BaseStream.Length - reader.BaseStream.Position)
						throw new ArgumentException("Unrecognized format of the form field.");
					items = new List<string>();
					for (int i = 0; i < count; ++i)
					{
						items.Add(ReadString(reader, false));
					}
				}
				
				long readLength = reader.BaseStream.Position - start;
				// Declared bytes left unread are skipped so the reader ends exactly at the
				// record's end; reading past the declared length is treated as a malformed record.
				if (header.TotalLength > readLength)
					reader.BaseStream.Position = start + header.TotalLength;
				else if(header.TotalLength != readLength)
					throw new ArgumentException("Unrecognized format of the form field.");
			}
		}

		internal void Write(Stream stream)
		{
			// The writer is not disposed, so the caller's stream stays open. The stream must be
			// seekable, because the header is written twice.
			BinaryWriter writer = new System.IO.BinaryWriter(stream);

			long start = writer.BaseStream.Position;

			// This first header write reserves space using the old length; it is rewritten at the
			// end once the total is known.
			header.c_FOB(stream);

			// Writing four 0xFF bytes makes the reader take the extended layout, which matches the
			// UTF-16 strings that WriteString produces.
			writer.Write(UInt32.MaxValue); // 4-byte 

			writer.Write(flags);
			writer.Write(maxLength);
			writer.Write(checkBoxSize);
			WriteString(name, writer, true);

			switch (fieldType)
			{
				case FieldType.FieldFormTextInput:
					{
						WriteString(defaultText, writer, true); // Fill-in txt
					} break;

				case FieldType.FieldFormCheckBox:
					{
						writer.Write(defaultChecked ? (ushort)0x0001 : (ushort)0x0000);
					} break;

				case FieldType.FieldFormDropDown:
					{
						writer.Write(defaultIndex); // Default drop-list item
					} break;

				default:
					{
						throw new Exception("Unsupported form field type.");
					}
			}

			WriteString(result, writer, true); // Result
			WriteString(helpText, writer, true);
			WriteString(statusText, writer, true);
			WriteString(entryMacro, writer, true);
			WriteString(exitMacro, writer, true);

			if (fieldType == FieldType.FieldFormDropDown)
			{
				writer.Write((ushort)0xFFFF);

				// Items are written without terminators, matching ReadString(reader, false) when
				// they are loaded.
				writer.Write((uint)items.Count);

				foreach (String s in items)
				{
					WriteString(s, writer, false);
				}
			}

			long end = writer.BaseStream.Position;

			// TotalLength covers everything from the start of the header through the last item,
			// the header included.
			header.TotalLength = (int)(end - start);

			writer.BaseStream.Position = start;

			header.c_FOB(stream);

			writer.BaseStream.Position = end;

			return;
		}

		internal static String ReadUnicodeString(BinaryReader reader, bool hasTerminator)
		{
			Int16 length = reader.ReadInt16();
			if (length < 0)
				throw new ArgumentException("Unrecognized format of the form field.");
			// The length counts UTF-16 characters, so twice as many bytes are read.
			byte[] bytes = reader.ReadBytes(length * 2);
			String text = System.Text.Encoding.Unicode.GetString(bytes);
			if (hasTerminator)
				reader.ReadInt16(); // 2-byte of zeros (not included into len)
			return text;
		}

		internal String ReadString(BinaryReader reader, bool hasTerminator)
		{
			// The extended layout stores a 16-bit character count and UTF-16 text. The older
			// layout stores a one-byte byte count, and its bytes go to Windows1252Text.c_BEH. The
			// terminator is likewise 2 bytes in the extended layout and 1 byte in the older one.
			int length = isExtended ? reader.ReadInt16() * 2 : reader.ReadByte();
			if (length < 0)
				throw new ArgumentException("Unrecognized format of the form field.");
			byte[] bytes = reader.ReadBytes(length);
			String text = string.Empty;
			if (!isExtended)
				text = Windows1252Text.c_BEH(bytes);
			else text = System.Text.Encoding.Unicode.GetString(bytes);

			if (hasTerminator)
				if (!isExtended)
					reader.ReadByte(); // 1-byte of zeros (not included into len)
				else reader.ReadInt16();
			return text;
		}

		internal static void WriteString(string value,  BinaryWriter writer, bool writeTerminator)
		{
			// A null string is written as an empty one. The prefix is the character count, not the
			// byte count, so "ab" becomes 02 00 61 00 62 00, followed by 00 00 when a terminator
			// is requested.
			String text = value != null ? value : "";
			writer.Write((Int16)text.Length);
			writer.Write(System.Text.Encoding.Unicode.GetBytes(text)); 
			if (writeTerminator)
				writer.Write((Int16)0x0000); // 2-byte of zeros (not included into len)
		}
	}
}
