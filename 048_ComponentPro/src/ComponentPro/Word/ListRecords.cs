/*
 * Reads and writes the binary list records. ListData holds a list's id, template id, nine
 * per-level style ids and flags, and ListFormatOverride and ListFormatOverrideLevel describe
 * per-level overrides of a list. Each record's Read or Write handles its fixed part, while a
 * separate ReadLevels or WriteLevels handles the level records that follow. The fixed part must be
 * read first because the level count comes from it. FontTable parses a count-prefixed run of
 * FontFamilyName entries from a byte array and writes them back, sizing itself from the entries'
 * lengths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;
using System.Drawing.Imaging;

namespace ComponentPro.Word
{
	internal class ListData : BinaryRecord
	{
		private const int LevelCount = 9;
		private const int NoStyle = 0x0FFF;
		private const int SimpleListFlag = 0x01;
		private const int HybridFlag = 0x10;

		int id;
		int templateId;
		int[] styleIds;
		int flags;
		ListLevelRecordList levels;

		string name;

		internal ListData(int id)
			: this(id, true, false)
		{
		}

		internal ListData(int id, bool hybrid, bool simpleList)
		{
			styleIds = new int[LevelCount];
			levels = new ListLevelRecordList();

			this.id = id;
			// The template id is the bitwise complement of the id, so id 1 gives -2.
			templateId = ~id;

			// A simple list marks only the first style slot as NoStyle, and the other eight stay
			// 0.
			int count = simpleList ? 0x01 : LevelCount;
			for (int i = 0; i < count; ++i)
				styleIds[i] = NoStyle;

			if (simpleList)
				flags |= SimpleListFlag;

			if (hybrid)
				flags |= HybridFlag;

			name = "";
		}

		internal ListData(Stream stream)
		{
			styleIds = new int[LevelCount];
			levels = new ListLevelRecordList();

			Read(stream);
		}

		internal ListLevelRecordList Levels
		{
			get { return levels; }
		}

		internal string Name
		{
			get { return name; }
			set { name = value; }
		}

		internal bool RestartHeadings
		{
			get { return (flags & 0x02) != 0x00; }
		}

		internal bool IsSimpleList
		{
			get { return (flags & SimpleListFlag) != 0x00; }
			set
			{
				flags &= 0xFE;
				flags |= (value ? 0x01 : 0x00);
			}
		}

		internal bool IsHybrid
		{
			get { return (flags & HybridFlag) != 0x00; }
		}

		internal int Id
		{
			get { return id; }
			set { id = value; }
		}

		internal void ReadLevels(Stream stream)
		{
			// The level count depends on the flags loaded by Read, so Read must run first: a
			// simple list has one level, any other list nine.
			int count = IsSimpleList ? 1 : LevelCount;
			for (int i = 0; i < count; ++i)
				levels.Add(new ListLevelRecord(stream));
		}

		internal void Write(Stream stream)
		{
			// A list with exactly one level is marked simple before the flags are written, so a
			// later read expects one level record.
			if (levels.Count == 1)
				IsSimpleList = true;

			c_KRC(stream, id);
			c_KRC(stream, templateId);

			// Each style id is cast to Int16, which NoStyle (0x0FFF) fits.
			for (int i = 0; i < styleIds.Length; ++i)
				c_TKE(stream, (Int16)styleIds[i]);

			WriteUInt16(stream, (UInt16)flags);
		}

		internal void Read(Stream stream)
		{
			id = c_SKE(stream); // Read 4 bytes

			templateId = c_SKE(stream);

			for (int i = 0; i < styleIds.Length; ++i)
				styleIds[i] = c_UKE(stream);

			flags = ReadUInt16(stream);
		}

		internal void WriteLevels(Stream stream)
		{
			foreach (ListLevelRecord level in levels)
			{
				level.c_FOB(stream);
			}
		}
	}

	internal class ListFormatOverride : BinaryRecord
	{
		int id;
		int reserved1;
		int reserved2;
		internal int AutoNumberIndex;
		internal int Options;
		List<object> levels;
		int levelCount;

		internal ListFormatOverride()
		{
			levels = new ListLevelRecordList();
		}

		internal ListFormatOverride(Stream stream)
		{
			levels = new ListLevelRecordList();

			Read(stream);
		}

		internal List<object> Levels
		{
			get { return levels; }
		}

		internal int Id
		{
			get { return id; }
			set { id = value; }
		}

		internal void Write(Stream stream)
		{
			c_KRC(stream, id);
			c_KRC(stream, reserved1);
			c_KRC(stream, reserved2);
			// The count written is the current number of levels. On reading, the count goes to
			// levelCount, which ReadLevels uses instead of Levels.Count.
			stream.WriteByte((byte)levels.Count);
			stream.WriteByte((byte)AutoNumberIndex);
			c_TKE(stream, (short)Options);
		}

		internal void Read(Stream stream)
		{
			id = c_SKE(stream);
			reserved1 = c_SKE(stream);
			reserved2 = c_SKE(stream);
			levelCount = stream.ReadByte();
			AutoNumberIndex = stream.ReadByte();
			Options = c_UKE(stream);
		}

		internal void WriteLevels(Stream stream)
		{
			// A 32-bit value of all ones precedes the levels; ReadLevels skips the matching four
			// bytes.
			WriteUInt32(stream, uint.MaxValue);
			ListFormatOverrideLevel level = null;
			for (int i = 0, count = levels.Count; i < count; ++i)
			{
				level = (ListFormatOverrideLevel)levels[i];
				// Each level is renumbered to its position before being written, so the order of
				// Levels defines the level numbers. Every entry must be a ListFormatOverrideLevel,
				// or the cast throws.
				level.Level = i;
				level.Write(stream);
			}
		}

		internal void ReadLevels(Stream stream)
		{
			ReadUInt32(stream);

			for (int i = 0; i < levelCount; ++i)
			{
				levels.Add(new ListFormatOverrideLevel(stream));
			}
		}
	}

	internal class ListFormatOverrideLevel : BinaryRecord
	{
		internal int StartAt;
		internal int Level;
		internal bool HasStartAt;
		internal bool HasFormat;
		internal int Reserved1, Reserved2, Reserved3;
		internal ListLevelRecord Format;

		internal ListFormatOverrideLevel(bool withFormat)
		{
			if (withFormat)
			{
				Format = new ListLevelRecord();
			}
		}

		internal ListFormatOverrideLevel(Stream stream)
		{
			StartAt = (int)ReadUInt32(stream);

			// One byte packs the level into its low four bits plus two flags, 0x10 for a start
			// value and 0x20 for an embedded format. A byte of 0x23 gives level 3 with a format
			// and no start value.
			int bits = stream.ReadByte();
			Level = (bits & 0x0F);
			HasStartAt = ((bits & 0x10) != 0x00);
			HasFormat = ((bits & 0x20) != 0x00);
			Reserved1 = stream.ReadByte();
			Reserved2 = stream.ReadByte();
			Reserved3 = stream.ReadByte();

			if (HasFormat)
			{
				Format = new ListLevelRecord(stream);
			}
		}

		internal void Write(Stream stream)
		{
			WriteUInt32(stream, (uint)StartAt);

			int bits = 0;
			bits |= Level;
			bits |= HasStartAt ? 0x10 : 0x00;
			bits |= HasFormat ? 0x20 : 0x00;

			stream.WriteByte((byte)bits);
			stream.WriteByte((byte)Reserved1);
			stream.WriteByte((byte)Reserved2);
			stream.WriteByte((byte)Reserved3);

			// Format is created only when the constructor gets withFormat as true, so HasFormat
			// must be set only together with a Format.
			if (HasFormat)
			{
				Format.c_FOB(stream);
			}
		}
	}

	internal class ListFormatOverrideCollection : List<ListFormatOverride>
	{
		public ListFormatOverrideCollection()
		{
		}

		internal new ListFormatOverride this[int index]
		{
			get { return (ListFormatOverride)base[index]; }
			set { base[index] = value; }
		}
	}


	internal class ListDataCollection : List<ListData>
	{
		public ListDataCollection()
		{
		}

		internal ListData Find(int id)
		{
			// A linear search that returns the first list with the id, or null; Get throws instead
			// of returning null.
			for (int i = 0; i < this.Count; ++i)
			{
				if (this[i].Id == id)
				{
					return (ListData)this[i];
				}
			}

			return null;
		}

		internal ListData Get(int id)
		{
			ListData listData = (ListData)Find(id);
			if (listData == null)
				throw new ArgumentException("List data with the specified id could not be found.");
			return listData;
		}

		internal new ListData this[int index]
		{
			get { return (ListData)base[index]; }
			set { base[index] = value; }
		}
	}

	[CLSCompliant(false)]
	internal partial class FontTable : BinaryRecord
	{
		ushort storedCount;
		ushort fontCount;
		ushort extraDataLength;
		ushort extendedMarker = 0xFFFF;

		FontFamilyName[] fonts = null;

		internal override int c_QYB
		{
			get
			{
				// The 4 counts the two 16-bit values c_CBC writes before the fonts, and null
				// entries add nothing.
				int length = 4;
				if (fonts == null)
				{
					return length;
				}

				for (int i = 0; i < fonts.Length; ++i)
				{
					if (fonts[i] != null)
					{
						length += fonts[i].c_QYB;
					}
				}
				return length;
			}
		}

		internal int Count
		{
			get { return fonts == null ? 0 : fonts.Length; }
			// Setting Count allocates a new array of null entries, discarding any fonts already
			// held.
			set { fonts = new FontFamilyName[value]; }
		}

		internal FontFamilyName[] Fonts
		{
			get { return fonts; }
		}

		internal FontTable()
		{
		}
		
		internal override void c_ZCC(byte[] c_CVM, int c_E6V, int c_PXN)
		{
			// An array of fewer than two bytes leaves the table empty rather than throwing.
			if (c_CVM.Length < 2)
				return;

			fontCount = storedCount = ReadUInt16(c_CVM, c_E6V);
			c_E6V += 2;

			// A stored count of 0xFFFF means the real count follows in the next 16 bits.
			if (storedCount == extendedMarker)
				fontCount = ReadUInt16(c_CVM, ref c_E6V);

			extraDataLength = ReadUInt16(c_CVM, ref c_E6V);

			// The incoming length is replaced by the bytes remaining after the header, and each
			// entry then reduces it by its own length.
			c_PXN = c_CVM.Length - c_E6V;

			fonts = new FontFamilyName[fontCount];
			for (int i = 0; i < fontCount; ++i)
			{
				FontFamilyName font = fonts[i] = new FontFamilyName();
				font.c_ZCC(c_CVM, c_E6V, c_PXN);
				// Entries lie end to end, so the offset advances by each entry's c_QYB, which
				// comes from the header just parsed.
				c_E6V += font.c_QYB;
				c_PXN -= font.c_QYB;
			}
		}

		internal override int c_CBC(byte[] c_CVM, int c_E6V)
		{
			// The value returned is the end offset, and the count is always
			// written in the short form without the 0xFFFF marker.
			int result = 0;
			// Every entry must be non-null here, unlike in c_QYB, which skips nulls.
			fontCount = (UInt16)fonts.Length;
			WriteUInt16(c_CVM, fontCount, ref c_E6V);
			WriteUInt16(c_CVM, extraDataLength, ref c_E6V);
			for (int i = 0; i < fonts.Length; ++i)
			{
				// Each entry's c_CBC returns the offset just past it, which chains the writes.
				c_E6V = fonts[i].c_CBC(c_CVM, c_E6V);
			}
			result = c_E6V;
			return result;
		}
	}
}
