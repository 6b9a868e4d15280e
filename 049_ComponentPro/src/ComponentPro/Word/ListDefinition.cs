/*
 * Holds one list definition record: id, template id, nine style words and a flags word. Its levels
 * are read and written separately by ReadLevels and WriteLevels. ReadLevels depends on IsSimple to
 * know whether one level or nine follow, so Read must run before ReadLevels.
 */
using System.Windows;
using ComponentPro;
using ComponentPro.Windows;
using ComponentPro.Windows.Controls;
using ComponentPro.Word;
using System.IO;
namespace ComponentPro.Word
{
	class ListDefinition : BinaryRecord
	{
		const int MaxLevels = 9; // maximum number of levels in a list
		const int NoStyle = 0xFFF; // marks a level without an associated style
		const int SimpleListFlag = 0x01; // The list is simple - 1 level
		const int HybridFlag = 0x10;


		private int _id;

		private int _templateId;

		private int[] _levelStyles;
		/// combine three parameters
		/// 0x0001	- 1	0b00000001	1 (fSimpleList)
		/// 0x0002	- 2	0b00000010 		(fRestartHdr)
		/// 0x0010	- 16	0b00010000	4 (fHybrid)
		private int _flags;

		private ListLevelCollection _levels;
		private string _name;

		internal ListDefinition(int id)
			: this(id, true, false)
		{ }
		internal ListDefinition(int id, bool isHybrid, bool isSimple)
		{
			_levelStyles = new int[MaxLevels];
			_levels = new ListLevelCollection();

			_id = id;
			// The template id is the bitwise complement of the id, so id 5 gives -6.
			_templateId = ~id;

			// A simple list marks only the first style slot as styleless; the other eight stay 0.
			int count = isSimple ? 1 : 9;
			for (int i = 0; i < count; i++)
				_levelStyles[i] = NoStyle;

			if (isSimple)
				_flags |= SimpleListFlag;
			if (isHybrid)
				_flags |= HybridFlag;

			_name = "";
		}

		internal ListDefinition(Stream stream)
		{
			_levelStyles = new int[MaxLevels];
			_levels = new ListLevelCollection();
			Read(stream);
		}

		internal ListLevelCollection Levels
		{
			get
			{
				return _levels;
			}
		}
		internal string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		internal bool RestartHeading
		{
			get { return ((_flags & 0x00000002) != 0); }
		}
		internal bool IsSimple
		{
			get { return ((_flags & 0x00000001) != 0); }
			set
			{
				// Masking with 0xfe clears bit 0 and also every bit above 7 of the flags.
				_flags &= 0xfe;
				_flags |= value ? (byte)0x01 : (byte)0x0;
			}
		}
		internal bool IsHybrid
		{
			get { return ((_flags & 0x00000010) != 0); }
		}
		internal int Id { get { return _id; } set { _id = value; } }
		internal void ReadLevels(Stream stream)
		{
			int levelCount = IsSimple ? 1 : 9;

			for (int i = 0; i < levelCount; i++)
				_levels.Add(new ListLevel(stream));
		}
		internal void Write(Stream stream)
		{
			// A single level forces the simple flag on before writing; it is never cleared here.
			if (_levels.Count == 1)
				IsSimple = true;

			BinaryRecord.WriteInt32(stream, _id);
			BinaryRecord.WriteInt32(stream, _templateId);

			// Each of the nine style entries is written as a 16-bit word.
			for (int i = 0; i < _levelStyles.Length; i++)
				BinaryRecord.WriteInt16(stream, (short)_levelStyles[i]);

			BinaryRecord.WriteUInt16(stream, (ushort)_flags);

		}
		internal void Read(Stream stream)
		{
			_id = BinaryRecord.ReadInt32(stream);
			_templateId = BinaryRecord.ReadInt32(stream);

			for (int i = 0; i < _levelStyles.Length; i++)
				_levelStyles[i] = BinaryRecord.ReadInt16(stream);

			// Flags are read as a full 16-bit word, so bits above 7 survive a read.
			_flags = BinaryRecord.ReadUInt16(stream);
		}
		internal void WriteLevels(Stream stream)
		{
			foreach (ListLevel item in _levels)
				item.Write(stream);
		}

	}
}
