/*
 * Reads and writes the bookmark position tables of a binary Word document. Each bookmark has a
 * first descriptor holding its start position, an index into a separate list of end positions, and
 * a 16-bit word of column bits with a flag. The stream constructor checks the count against both
 * table lengths, then reads the first table and then the end table. For writing, c_JEC appends
 * entries and SetEnd assigns end slots in call order. c_CBC writes both tables back and records
 * their offsets and lengths in the Fib.
 */
using ComponentPro.Win32;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Word
{
    /// <summary>
    /// Binary structure that holds the bookmark start and end descriptors of a Word binary document (.doc)
    /// </summary>
    [CLSCompliant(false)]
    internal class BookmarkPositionTable
    {
        /// <summary>
        /// Set only by the constructors; c_ZQ5 reports the descriptor list's size instead.
        /// </summary>
        private int _count = 0; // total # of bookmarks
        private List<c_H6A> _firstDescriptors;
        private List<int> _limPositions;

        /// <summary>
        /// Next end-position slot that SetEnd fills; it counts up across calls and never resets.
        /// </summary>
        private int _nextLimIndex = 0;
        internal int c_ZQ5
        {
            get { return (_firstDescriptors.Count); }
        }
        private c_H6A[] FirstDescriptors
        {
            // List.ToArray builds a new array from the list on each access.
            get { return (_firstDescriptors.ToArray()); }
        }
        private int _descriptorSize = 4; // size in bytes of a position entry on disk

        internal BookmarkPositionTable(Stream stream, int count, int firstOffset, int firstLength, int limOffset, int limLength)
        {
            // The first table needs 8 bytes per bookmark plus 4 (a 4-byte position, one 4-byte
            // trailing value, then two 16-bit words), and the end table needs 4 bytes per
            // bookmark: with count 3, firstLength must be at least 28 and limLength at least 12.
            if (count < 0 || (long)count * _descriptorSize * 2 + 4 > firstLength || (long)count * sizeof(Int32) > limLength)
                throw new InvalidTableException("Invalid bookmark count");
            _count = count;
            _firstDescriptors = new List<c_H6A>(_count);
            _limPositions = new List<int>(_count);
            ReadFirstDescriptors(firstOffset, stream, firstLength);
            ReadLimDescriptors(limOffset, stream, limLength);
        }
        internal BookmarkPositionTable() // empty structure for writing
        {
            _count = 0;
            _firstDescriptors = new List<c_H6A>(_count);
            // The list is empty at this point, so the loop runs zero times and both lists start
            // empty until c_JEC adds entries.
            for (int i = 0; i < FirstDescriptors.Length; i++)
            {
                _firstDescriptors.Add(new c_H6A());
            }
            _limPositions = new List<int>(_count);
        }

        #region accessors
        internal int GetStart(int index)
        {
            return (FirstDescriptors[index].c_BR5);
        }
        internal void SetStart(int index, int  value)
        {
            FirstDescriptors[index].c_BR5 = value;
        }
        internal int GetEnd(int index)
        {
            // c_ER5 is an index into the end-position list, not a position: if it is 2, the result
            // is _limPositions[2].
            short limIndex = FirstDescriptors[index].c_ER5;
            return (_limPositions[limIndex]);
        }
        internal void SetEnd(int index, int  value)
        {
            // An out-of-range bookmark index, or no free end slot left, makes the call do nothing,
            // whereas the getters throw IndexOutOfRangeException for a bad index.
            if (FirstDescriptors.Length <= index || _limPositions.Count <= _nextLimIndex)
                return;
            // Slots are handed out in call order, not by bookmark index: the first SetEnd call
            // uses slot 0 whichever bookmark it names, and it overwrites that slot's earlier
            // value.
            FirstDescriptors[index].c_ER5 = (short)_nextLimIndex;
            _limPositions[_nextLimIndex] = value;
            _nextLimIndex++;
        }
        #endregion accessors

        internal void c_CBC(Stream stream, Fib fib, int endPosition)
        {
            if (c_ZQ5 > 0)
            {
                // The first table must be written before the end table, because
                // WriteLimDescriptors takes its c_BS5 length from the c_YR5 offset that
                // WriteFirstDescriptors records.
                WriteFirstDescriptors(stream, fib, endPosition);
                WriteLimDescriptors(stream, fib, endPosition);
            }
        }

        internal void c_JEC(int position)
        {
            int newIndex = _firstDescriptors.Count;
            // Adds one descriptor and one end position together, so the two lists stay the same
            // length; the end slot starts at the same value as the start.
            _firstDescriptors.Add(new c_H6A());
            _limPositions.Add(position);
            FirstDescriptors[newIndex].c_BR5 = (int)position;
        }

        /// <summary>
        /// Bit 15 of c_T33 is a flag. GetFirstColumn reads bits 0-6 and GetLastColumn reads bits 8-14, each in the
        /// range 0..127. For 0x8305, the flag is set, GetFirstColumn is 5 and GetLastColumn is 3.
        /// </summary>
        internal bool IsColumnBookmark(int index)
        {
            return ((FirstDescriptors[index].c_T33 & 0x8000) >> 15 == 1);
        }
        internal void SetColumnBookmark(int index, bool flag)
        {
            if (FirstDescriptors.Length <= index)
                return;

            // Bit 15 is replaced with 1 or 0 through mask 0x8000 and shift 15; other bits are
            // passed through ReplaceBits unchanged in the call.
            if (flag)
                FirstDescriptors[index].c_T33 = (short)(BinaryRecord.ReplaceBits(FirstDescriptors[index].c_T33, (int)0X8000, 15, 1));
            else
                FirstDescriptors[index].c_T33 = (short)(BinaryRecord.ReplaceBits(FirstDescriptors[index].c_T33, (int)0X8000, 15, 0));
        }

        internal int GetFirstColumn(int index)
        {
            return (FirstDescriptors[index].c_T33 & (int)0X7f);
        }
        internal void SetFirstColumn(int index, int value)
        {
            if (FirstDescriptors.Length <= index)
                return;
            FirstDescriptors[index].c_T33 = (short)(BinaryRecord.ReplaceBits(FirstDescriptors[index].c_T33, 0X7f, value));
        }

        internal int GetLastColumn(int index)
        {
            // Example: for 0x0A05, masking with 0x7f00 gives 0x0A00, and shifting right by 8 gives
            // 10.
            return ((FirstDescriptors[index].c_T33 & 0x7f00) >> 8);
        }
        internal void SetLastColumn(int index, int  value)
        {
            if (FirstDescriptors.Length <= index)
                return;
            FirstDescriptors[index].c_T33 = (short)(BinaryRecord.ReplaceBits(FirstDescriptors[index].c_T33, (int)0X7f00, 8, value));
        }

        private void ReadLimDescriptors(int offset, Stream stream, int length)
        {
            stream.Position = (long)offset;
            // Buffer.BlockCopy copies raw bytes, so each group of four bytes becomes an int in the
            // machine's byte order.
            byte[] buffer = new byte[_count * sizeof(Int32)];
            int[] values = new int[_count];

            stream.Read(buffer, 0, buffer.Length); // read and copy data to array
            Buffer.BlockCopy(buffer, 0, values, 0, buffer.Length);
            _limPositions.AddRange(values);
            // The length check runs after reading, so entries already added to _limPositions
            // remain even when the exception is thrown.
            if (stream.Position > offset + (long)length)
                throw new InvalidTableException("Too many bytes read for BookmarkLimDescriptor");
        }

        private void ReadFirstDescriptors(int offset, Stream stream, int length)
        {
            byte[] buffer = new byte[_count * _descriptorSize];
            ushort[] words = new ushort[_count * (_descriptorSize / 2)];
            int[] positions = new int[_count];

            stream.Position = offset;
            // Layout: count 4-byte start positions, one 4-byte value that is skipped, then count
            // pairs of 16-bit words. With count 2 the reads end at offset + 20, which is 2 × 8 +
            // 4.
            stream.Read(buffer, 0, _count * _descriptorSize); // read and copy data to array
            Buffer.BlockCopy(buffer, 0, positions, 0, buffer.Length);
            for (int i = 0; i < _count; i++)
            {
                _firstDescriptors.Add(new c_H6A());
                FirstDescriptors[i].c_BR5 = positions[i];
            }
            stream.Position += 4;

            buffer = new byte[_count * 2 * sizeof(short)];
            words = new ushort[_count * 2];
            stream.Read(buffer, 0, buffer.Length); // read and copy data to array
            Buffer.BlockCopy(buffer, 0, words, 0, buffer.Length);

            for (int i = 0; i < _count; i++)
            {
                // In each pair, the first word is the end-list index and the second is the
                // column/flag word; the cast to short keeps all 16 bits, so a set bit 15 reads as
                // negative.
                FirstDescriptors[i].c_ER5 = (short)words[i * 2];
                FirstDescriptors[i].c_T33 = (short)words[i * 2 + 1];
            }
            if (stream.Position > offset + (long)length)
                throw new InvalidTableException("To many bytes read for BookmarkFirstDescriptor");
        }

        private void WriteFirstDescriptors(Stream stream, Fib fib, int endPosition)
        {
            byte[] bytes = null;
            // Records where this table starts, so that WriteLimDescriptors can later compute the
            // table's length from it.
            fib.c_YR5 = (int)stream.Position;

            for (int i = 0; i < FirstDescriptors.Length; i++)
            {
                bytes = FirstDescriptors[i].c_ZR5();
                stream.Write(bytes, 0, bytes.Length);
            }
            // After one block per descriptor from c_ZR5 comes endPosition as 4 bytes, then a
            // second block per descriptor from c_AS5, the same sequence the reader walks.
            bytes = BitConverter.GetBytes(endPosition);
            stream.Write(bytes, 0, bytes.Length);

            for (int i = 0; i < c_ZQ5; i++)
            {
                bytes = FirstDescriptors[i].c_AS5();
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private void WriteLimDescriptors(Stream stream, Fib fib, int endPosition)
        {
            byte[] bytes = null;
            byte[] buffer = new byte[c_ZQ5 * _descriptorSize];
            // The first table's length is the distance from its recorded start to the current
            // position, which is where this table begins.
            fib.c_BS5 = (int)(stream.Position - fib.c_YR5);
            fib.c_CS5 = (int)stream.Position;
            int[] values = _limPositions.ToArray();

            Buffer.BlockCopy(values, 0, buffer, 0, buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
            bytes = BitConverter.GetBytes(endPosition);
            stream.Write(bytes, 0, bytes.Length);

            // The end table's stored length includes the trailing endPosition: with 3 bookmarks it
            // is 12 + 4 = 16 bytes.
            fib.c_DS5 = (int)(stream.Position - fib.c_CS5);
        }
    }
}
