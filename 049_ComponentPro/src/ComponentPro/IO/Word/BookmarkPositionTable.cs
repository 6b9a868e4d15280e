/*
 * Keeps bookmark positions as a list of descriptors and a separate list of ends; each descriptor
 * holds a start position, a slot number into the list of ends and a 16-bit flag word with column
 * data. A table is either read from two binary regions of a stream or built empty and then grown
 * with c_JEC. c_CBC writes both regions back and records their offsets and byte lengths on the
 * Fib. The first region must be written first, because the second region's code measures the first
 * region's length from the offset it recorded.
 */
using ComponentPro.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace ComponentPro.IO.Word
{

    [CLSCompliant(false)]
    internal class BookmarkPositionTable
    {

        private int count;

        private List<c_H6A> descriptors;

        private List<int> limits;

        /// <summary>
        /// Next free slot in limits for SetEnd; it only moves forward, so ends fill slots in the
        /// order of the calls, not by descriptor index.
        /// </summary>
        private int nextLimit;

        internal int c_ZQ5
        {
            get { return descriptors.Count; }

        }

        private c_H6A[] DescriptorArray
        {
            get
            {
                return descriptors.ToArray();
            }
        }

        private int entrySize = 4;


        internal BookmarkPositionTable(Stream stream, int entryCount, int firstOffset, int firstLength, int limOffset, int limLength)
        {
            // Each entry needs 8 bytes in the first region, plus 4 more bytes once for the whole
            // region, and 4 bytes in the lim region: 3 entries need 28 and 12 bytes. The long
            // casts keep these products from overflowing.
            if (entryCount < 0
                || (long)entryCount * (entrySize + 4) + 4 > firstLength
                || (long)entryCount * 4 > limLength)
                throw new InvalidTableException("Invalid bookmark descriptor count");

            count = entryCount;
            descriptors = new List<c_H6A>(count);
            limits = new List<int>(count);
            // Every limit slot index read here has been checked to be below count, so it points
            // inside limits once this read adds count ends.
            ReadFirstDescriptors(firstOffset, stream, firstLength);
            ReadLimDescriptors(limOffset, stream, limLength);
        }

        internal BookmarkPositionTable()
        {
            count = 0;
            descriptors = new List<c_H6A>(count);
            for (int i=0; i < DescriptorArray.Length; i++)
                descriptors.Add(new c_H6A());
            limits = new List<int>(count);
        }

        internal int GetStart(int index)
        {
            return DescriptorArray[index].c_BR5;
        }

        internal void SetStart(int index, int value)
        {
            DescriptorArray[index].c_BR5 = value;
        }

        internal int GetEnd(int index)
        {
            // The descriptor stores a slot number in limits, and the end is looked up there.
            short limitIndex = DescriptorArray[index].c_ER5;
            return limits[limitIndex];
        }

        internal void SetEnd(int index, int value)
        {
            // An out-of-range index, or no free slot left, makes the call do nothing.
            if (DescriptorArray.Length <= index || limits.Count <= nextLimit )
                return;

            DescriptorArray[index].c_ER5 = (short)nextLimit;
            // Example: SetEnd(2, 100) then SetEnd(0, 50) on a new three-entry table store 100 in
            // slot 0 for descriptor 2 and 50 in slot 1 for descriptor 0.
            limits[nextLimit] = value;
            nextLimit++;
        }
        internal void c_CBC(System.IO.Stream stream, Fib fib, int lastPosition)
        {
            if (c_ZQ5 > 0)
            {
                WriteFirstDescriptors(stream, fib, lastPosition);
                WriteLimDescriptors(stream, fib, lastPosition);
            }
        }

        internal void c_JEC(int position)
        {
            int index = descriptors.Count;
            // The descriptor and limit lists grow together, one entry each per call; the new start
            // and the new limit both equal position.
            descriptors.Add(new c_H6A());
            limits.Add(position);
            DescriptorArray[index].c_BR5 = position;
        }


        internal bool IsColumnBookmark(int index)
        {
            // Bit 15 of the flag word marks a column bookmark, bits 0 to 6 hold the first column
            // and bits 8 to 14 the last: 0x8502 is a column bookmark over columns 2 to 5.
            return ((DescriptorArray[index].c_T33 & 0x8000) >> 15 == 1);
        }

        internal void SetColumnBookmark(int index, bool value)
        {
            if (DescriptorArray.Length <= index)
                return;

            DescriptorArray[index].c_T33 = (value) ? (short)BinaryRecord.ReplaceBits(DescriptorArray[index].c_T33, 0x8000, 15, 1) : (short)BinaryRecord.ReplaceBits(DescriptorArray[index].c_T33, 0x8000, 15, 0);
        }

        internal int GetFirstColumn(int index)
        {
            return (DescriptorArray[index].c_T33 & 0x7F);
        }

        internal void SetFirstColumn(int index, int value)
        {
            if (DescriptorArray.Length <= index)
                return;

            DescriptorArray[index].c_T33 = (short)BinaryRecord.ReplaceBits(DescriptorArray[index].c_T33, 0x7F, value);
        }

        internal int GetLastColumn(int index)
        {
            return ((DescriptorArray[index].c_T33 & 0x7F00) >> 8);
        }

        internal void SetLastColumn(int index, int value)
        {
            if (DescriptorArray.Length <= index)
                return;

            DescriptorArray[index].c_T33 = (short)BinaryRecord.ReplaceBits(DescriptorArray[index].c_T33, 0x7F00, 8, value);
        }

        private void ReadLimDescriptors(int limOffset, Stream stream, int limLength)
        {
            stream.Position = limOffset;

            // Reads count raw 4-byte values with Buffer.BlockCopy, so they keep the machine's byte
            // order; the lastPosition value written after them is not read.
            byte[] bytes = new byte[count*4];
            stream.Read(bytes, 0, bytes.Length);
            int[] values = new int[count];
            Buffer.BlockCopy(bytes, 0, values, 0, bytes.Length);
            limits.AddRange(values);

            if(stream.Position > limOffset + limLength )
                throw new InvalidTableException("Too many bytes read for BookmarkLimDescriptor");
        }

        private void ReadFirstDescriptors(int firstOffset, Stream stream, int firstLength)
        {
            byte[] bytes = new byte[count * entrySize];
            ushort[] words = new ushort[count * 2];
            int[] positions = new int[count];

            stream.Position = firstOffset;
            stream.Read(bytes, 0, count * entrySize);
            Buffer.BlockCopy(bytes, 0, positions, 0, bytes.Length);
            for (int i = 0; i < count; i++)
            {
                descriptors.Add(new c_H6A());
                DescriptorArray[i].c_BR5 = positions[i];
            }
           
            // Skips the one 4-byte value between the starts and the pairs, the slot that
            // WriteFirstDescriptors fills with lastPosition.
            stream.Position += 4;
            bytes = new byte[count * 4];
            words = new ushort[count * 2];
            stream.Read(bytes, 0, bytes.Length);
            System.Buffer.BlockCopy(bytes, 0, words, 0, bytes.Length);
            for (int i = 0; i < count; i++)
            {
                // Each pair is two 16-bit words: first the limit slot, rejected unless it is 0 to
                // count - 1, then the flag word.
                short limitIndex = (short)words[i * 2];
                if (limitIndex < 0 || limitIndex >= count)
                    throw new InvalidTableException("Invalid limit index in BookmarkFirstDescriptor");
                DescriptorArray[i].c_ER5 = limitIndex;
                DescriptorArray[i].c_T33 = (short)words[i * 2 + 1];
            }

            if (stream.Position > firstOffset + firstLength)
                throw new InvalidTableException("To many bytes read for BookmarkFirstDescriptor");
        }

        private void WriteFirstDescriptors(Stream stream, Fib fib, int lastPosition)
        {
            byte[] bytes = null;
            int intSize = c_ZQ5;

            fib.c_YR5 = (int)stream.Position;

            for (int i = 0; i < DescriptorArray.Length; i++)
            {
                bytes = DescriptorArray[i].c_ZR5();
                stream.Write(bytes, 0, bytes.Length);
            }

            bytes = BitConverter.GetBytes(lastPosition);
            stream.Write(bytes, 0, bytes.Length);

            for (int i = 0; i < intSize; i++)
            {
                bytes = DescriptorArray[i].c_AS5();
                stream.Write(bytes, 0, bytes.Length);

            }
        }

        private void WriteLimDescriptors(Stream stream, Fib fib, int lastPosition)
        {
            byte[] bytes = null;

            int intSize = c_ZQ5;

            byte[] buffer = new byte[intSize * entrySize];

            // This runs right after WriteFirstDescriptors, so the current position minus that
            // method's recorded offset is the first region's length.
            fib.c_BS5 = (int)(stream.Position - fib.c_YR5);
            fib.c_CS5 = (int)stream.Position;

            int[] values = limits.ToArray();
            

            // limits must hold at least as many entries as there are descriptors, or BlockCopy
            // throws.
            System.Buffer.BlockCopy(values, 0, buffer, 0, buffer.Length);

            stream.Write(buffer, 0, buffer.Length);

            bytes = BitConverter.GetBytes(lastPosition);
            stream.Write(bytes, 0, bytes.Length);

            // For 3 descriptors this region is 3*4 + 4 = 16 bytes, the extra 4 being lastPosition.
            fib.c_DS5 = (int)(stream.Position - fib.c_CS5);
        }
    }
}
