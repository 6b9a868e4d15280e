/*
 * One level of a list override: a start number, a flags byte packing the level index in its low
 * four bits with two override bits, three reserved bytes, and then a full ListLevel only when
 * formatting is overridden.
 */
using System.Windows;
using ComponentPro;
using ComponentPro.Windows;
using ComponentPro.Windows.Controls;
using ComponentPro.Word;
using System.IO;
namespace ComponentPro.Word
{
	class ListOverrideLevel : BinaryRecord
	{
		internal int StartAt;
		internal int LevelIndex;
		internal bool OverridesStartAt;
		internal bool OverridesFormatting;
		internal int Reserved1;
		internal int Reserved2;
		internal int Reserved3;
		internal ListLevel Level;

		internal ListOverrideLevel(bool createLevel)
		{
			if (createLevel)
				Level = new ListLevel();
		}

		internal ListOverrideLevel(Stream stream)
		{
			StartAt = (int)BinaryRecord.ReadUInt32(stream);
			int flags = stream.ReadByte();
			// A flags byte of 0x32 gives level index 2 with both the start-at and formatting
			// overrides set.
			LevelIndex = flags & 0x0F;
			OverridesStartAt = ((flags & 0x10) != 0);
			OverridesFormatting = ((flags & 0x20) != 0);
			Reserved1 = stream.ReadByte();
			Reserved2 = stream.ReadByte();
			Reserved3 = stream.ReadByte();

			// Read and Write both gate the embedded level on this flag, keeping the stream
			// aligned.
			if (OverridesFormatting)
				Level = new ListLevel(stream);
		}

		internal void Write(Stream stream)
		{
			BinaryRecord.WriteUInt32(stream, (uint)StartAt);
			int flags = 0;
			// LevelIndex is ORed in unmasked, so it must stay within 0 to 15 to leave the override
			// bits intact.
			flags |= LevelIndex;
			flags |= OverridesStartAt ? 0x10 : 0;
			flags |= OverridesFormatting ? 0x20 : 0;

			stream.WriteByte((byte)flags);
			stream.WriteByte((byte)Reserved1);
			stream.WriteByte((byte)Reserved2);
			stream.WriteByte((byte)Reserved3);

			// Level must be non-null here; the constructor called with false leaves it null.
			if (OverridesFormatting)
				Level.Write(stream);
		}
	}
}
