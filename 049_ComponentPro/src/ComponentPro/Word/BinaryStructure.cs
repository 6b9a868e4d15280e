using System;
using System.IO;

namespace ComponentPro.Word
{
    /// <summary>
    /// The readable-named base of the binary records (the same record base as BinaryRecord, whose size, read and write it
    /// answers through Length, Parse and Save). As it stands it keeps a record's bytes as read and writes them back;
    /// a record with a layout of its own (Sprm) overrides Length and Save. Also the bit-field helpers the records
    /// use on their flag words.
    /// </summary>
    [CLSCompliant(false)]
    internal abstract class BinaryStructure : BinaryRecord
    {
        private byte[] data = new byte[0];

        protected BinaryStructure()
        {
        }

        protected BinaryStructure(byte[] data)
            : this(data, 0, data.Length)
        {
        }

        protected BinaryStructure(byte[] arrData, int iOffset)
            : this(arrData, iOffset, arrData.Length - iOffset)
        {
        }

        protected BinaryStructure(byte[] arrData, int iOffset, int size)
        {
            Parse(arrData, iOffset, size);
        }

        protected BinaryStructure(Stream stream, int size)
        {
            c_ZCC(stream, size);
        }

        internal virtual int Length
        {
            get { return data.Length; }
        }

        internal virtual void Parse(byte[] arrData, int iOffset, int size)
        {
            data = new byte[size];
            Buffer.BlockCopy(arrData, iOffset, data, 0, size);
        }

        internal virtual int Save(byte[] arrData, int iOffset)
        {
            Buffer.BlockCopy(data, 0, arrData, iOffset, data.Length);
            return data.Length;
        }

        internal override int c_QYB
        {
            get { return Length; }
        }

        internal override void c_ZCC(byte[] arrData, int iOffset, int count)
        {
            Parse(arrData, iOffset, count);
        }

        internal override int c_CBC(byte[] arrData, int iOffset)
        {
            return Save(arrData, iOffset);
        }

        // The bits of value under mask, shifted down by shift.
        internal static int GetBits(int value, int mask, int shift)
        {
            return (value & mask) >> shift;
        }

        // value with the bits under mask replaced by bits (already in place).
        internal static int SetBits(int value, int mask, int bits)
        {
            return (value & ~mask) | (bits & mask);
        }

        internal static bool GetBit(int value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        internal static int SetBit(int value, int bit, bool on)
        {
            return on ? value | (1 << bit) : value & ~(1 << bit);
        }
    }
}
