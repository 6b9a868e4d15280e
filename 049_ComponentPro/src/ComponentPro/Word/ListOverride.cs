/*
 * Serializes a list override record: id, two reserved ints, a level count byte, a field index byte
 * and a reserved short. Its levels follow separately after a 0xFFFFFFFF marker word. Read saves
 * the count so that ReadLevels knows how many levels to parse. Write takes the count from the
 * current Levels list.
 */
using System;
using System;
using System.Collections.Generic;
using System.Windows;
using ComponentPro;
using ComponentPro.Windows;
using ComponentPro.Windows.Controls;
using ComponentPro.Word;
using System.IO;
namespace ComponentPro.Word
{
	class ListOverride : BinaryRecord
	{

		private int _id;

		private int _reserved1;
		private int _reserved2;
		internal int FieldIndex;
		internal int Reserved3;

		private List<object> _levels;
		int _levelCount;
		internal ListOverride()
			: base()
		{
			_levels = new ListLevelCollection();
		}
		internal ListOverride(Stream stream)
			: base()
		{
			_levels = new ListLevelCollection();
			Read(stream);
		}

		internal List<object> Levels
		{
			get { return _levels; }
		}

		internal int Id { get { return _id; } set { _id = value; } }


		internal void Write(Stream stream)
		{
			BinaryRecord.WriteInt32(stream, _id);
			BinaryRecord.WriteInt32(stream, _reserved1);
			BinaryRecord.WriteInt32(stream, _reserved2);
			// The count is truncated to one byte, so more than 255 levels would wrap.
			stream.WriteByte((byte)_levels.Count);
			stream.WriteByte((byte)FieldIndex);
			BinaryRecord.WriteInt16(stream, (short)Reserved3);
		}

		internal void Read(Stream stream)
		{
			_id = BinaryRecord.ReadInt32(stream);
			_reserved1 = BinaryRecord.ReadInt32(stream);
			_reserved2 = BinaryRecord.ReadInt32(stream);
			// ReadByte gives -1 at end of stream, which makes ReadLevels read no levels.
			_levelCount = stream.ReadByte();
			FieldIndex = stream.ReadByte();
			Reserved3 = BinaryRecord.ReadInt16(stream);
		}


		internal void WriteLevels(System.IO.Stream stream)
		{
			BinaryRecord.WriteUInt32(stream, 0xFFFFFFFF);
			ListOverrideLevel level = null;
			for (int i = 0, count = _levels.Count; i < count; i++)
			{
				level = (ListOverrideLevel)_levels[i];
				// Levels are renumbered by position before writing; each entry must be a
				// ListOverrideLevel or the cast throws.
				level.LevelIndex = i;
				level.Write(stream);
			}
		}

		internal void ReadLevels(Stream stream)
		{
			// The marker word is read and discarded without checking its value.
			BinaryRecord.ReadUInt32(stream);

			for (int i = 0; i < _levelCount; i++)
				_levels.Add(new ListOverrideLevel(stream));
		}

	}
}
