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
	partial class FontTable : BinaryRecord
	{
		ushort _firstValue = 0;
		ushort _count = 0;
		ushort _extraDataSize = 0;
		const ushort ExtendedCountMarker = 0xFFFF;

		FontRecord[] _fonts;

		internal override int Size
		{
			get
			{
				// The 4 bytes cover the count and extra-data-size words.
				int size = 4;
				if (_fonts == null)
					return size;

				for (int i = 0; i < _fonts.Length; i++)
				{
					if (_fonts[i] != null)
						size += _fonts[i].Size;
				}
				return size;
			}
		}

		internal int FontCount
		{
			get
			{
				if (_fonts != null)
					return _fonts.Length;
				return 0;
			}
			// Setting the count replaces the array with empty slots, dropping any fonts already
			// held.
			set { _fonts = new FontRecord[value]; }
		}
#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal FontRecord[] Fonts { get { return _fonts; } }
#endif

#if WORD_DUPLICATE // the same member stands in this class's other copy (048/049), which is kept
		internal FontTable()
		{ }
#endif

		internal override void Read(byte[] sourceData, int startIndex, int length)
		{
			if (sourceData.Length < 2)
				return;

			_count = _firstValue = BinaryRecord.ReadUInt16(sourceData, startIndex);
			startIndex += 2;
			// A count word of 0xFFFF means the real count follows in the next word.
			if (_firstValue == ExtendedCountMarker)
				_count = BinaryRecord.ReadUInt16(sourceData, ref startIndex);
			_extraDataSize = BinaryRecord.ReadUInt16(sourceData, ref startIndex);

			// The length passed on is taken from the end of the buffer, not from the length
			// argument.
			length = sourceData.Length - startIndex;

			_fonts = new FontRecord[_count];
			FontRecord font;
			for (int i = 0; i < _count; i++)
			{
				font = _fonts[i] = new FontRecord();
				font.Read(sourceData, startIndex, length);

				// Each record reports its own size from its header, which gives the start of the
				// next one.
				startIndex += font.Size;
				length -= font.Size;
			}
		}
		internal override int Write(byte[] data, int offset)
		{
			int result = 0;
			// Only the short count form is written, even when the table was read with the 0xFFFF
			// marker.
			_count = (ushort)_fonts.Length;
			BinaryRecord.WriteUInt16(data, _count, ref offset);
			BinaryRecord.WriteUInt16(data, _extraDataSize, ref offset);

			for (int i = 0; i < _fonts.Length; i++)
				offset = _fonts[i].Write(data, offset);

			return offset;
		}
	}
}
